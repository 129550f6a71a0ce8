/*
 * Tests call the launcher's services directly: FTP download jobs, account login and stored user
 * data, program launching, MD5 and XML helpers, web downloads, and the UI manager's interface map.
 * Most tests start the launcher with Start, then issue console commands through host.Execute or
 * Do, or call a manager's instance. RunUntil then pumps frames until the captured output, the
 * files on disk or the manager's state show the expected result. The FTP tests judge written files
 * against the served folder's chks.md5 list, hashed with the same lowercase hex MD5 used here.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Modules.FTPServices;
using Modules.UISystem;
using Modules.WWWServices;
using UnityEngine;
using Xunit;

/// <summary>
/// The parts that nothing on the screen reaches: the launcher's services, called as the program calls them.
/// </summary>
public abstract class ServiceTest : LauncherTest
{
	/// <summary>
	/// Matches anywhere in all output so far, so a line printed before this call also satisfies it.
	/// </summary>
	protected void AwaitLine(string text)
	{
		RunUntil(() => output.ToString().Contains(text));
	}

	protected static string Md5(byte[] data)
	{
		// Lowercase hex so the result compares directly with the checksum list's md5 column and
		// the launcher's own hash strings.
		return Convert.ToHexStringLower(MD5.HashData(data));
	}

	/// <summary>
	/// Deletes any folder left by an earlier run so each test starts empty; the trailing slash lets
	/// callers append file names directly.
	/// </summary>
	protected static string Fresh(string name)
	{
		string folder = Path.Combine(Servers.Work, name);
		if (Directory.Exists(folder))
		{
			Directory.Delete(folder, true);
		}
		Directory.CreateDirectory(folder);
		return folder + "/";
	}
}

public class FtpTests : ServiceTest
{
	private static string Served(string folder)
	{
		return Path.Combine(Servers.Work, "served/ftp", folder) + "/";
	}

	/// <summary>The server's checksum list: path, size, md5 per line.</summary>
	private static string[][] Listed(string folder)
	{
		// Fields are separated by " |-| "; callers use index 0 as the relative path and index 2 as
		// the md5.
		return File.ReadAllLines(Served(folder) + "chks.md5").Select(line => line.Split(" |-| ")).ToArray();
	}

	private static bool AllWritten(string folder, string destination)
	{
		// False as soon as one listed file is missing or differs in content.
		return Listed(folder).All(f => File.Exists(destination + f[0]) && Md5(File.ReadAllBytes(destination + f[0])) == f[2]);
	}

	/// <summary>Runs a job until it has read its checksum list, written every file and ended.</summary>
	private void RunJob(string appId, string folder, string destination)
	{
		// The first entry's log line marks that a job has read its list. Split yields one more
		// piece than there are matches, so if the line appeared once before, started is 2 and the
		// wait lasts until it reaches 3. This way a job never counts an earlier job's log line as
		// its own.
		string listed = "[log] " + string.Join(" |-| ", Listed(folder)[0]);
		int started = output.ToString().Split(listed).Length;
		host.Execute("ftp-download " + appId + " " + folder + "/ " + destination);
		RunUntil(() => output.ToString().Split(listed).Length > started && AllWritten(folder, destination) && !DownloadManager.IsDownloadInProgress(appId));
	}

	[Fact]
	public void AJobOfOneFileReplacesTheChangedFileAndLeavesTheGoodOnesAndAJobOfNoneEnds()
	{
		// Starts from a complete copy, then dates the first file and corrupts the third, so the
		// list needs at least three entries.
		string destination = Fresh("ftp-one");
		string[][] files = Listed("Windows/Editor");
		foreach (string[] file in files)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(destination + file[0]));
			File.Copy(Served("Windows/Editor") + file[0], destination + file[0]);
		}
		string good = destination + files[0][0];
		// An old write time that survives the job shows the good file was not written again.
		File.SetLastWriteTimeUtc(good, new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		File.WriteAllText(destination + files[2][0], "corrupt");
		Start();
		RunJob("editor-one", "Windows/Editor", destination);
		Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), File.GetLastWriteTimeUtc(good));
		// Every file now matches, so this job has nothing to fetch; it must still log its list and
		// end for RunJob to return.
		RunJob("editor-one", "Windows/Editor", destination);
	}

	[Fact]
	public void TwoJobsOneAfterTheOtherEachWriteEveryListedFile()
	{
		Start();
		// Different apps and folders in sequence; the second job must not be affected by the first
		// one ending.
		RunJob("editor-two", "Windows/Editor", Fresh("ftp-editor"));
		RunJob("viewer-two", "Windows/Viewer", Fresh("ftp-viewer"));
	}

	[Fact]
	public void AJobWhoseListIsStillBeingReadWhenAnotherEndsFetchesItsWholeList()
	{
		string destination = Fresh("ftp-assets");
		// File.Copy needs the folder to exist; the first hundred assets are pre-copied before the
		// job starts.
		Directory.CreateDirectory(destination + "Assets");
		foreach (string[] file in Listed("Windows/Assets").Take(100))
		{
			File.Copy(Served("Windows/Assets") + file[0], destination + file[0]);
		}
		Start();
		// Not waited on, so this job can end while the asset job is still reading its list.
		host.Execute("ftp-download editor-first Windows/Editor/ " + Fresh("ftp-first"));
		RunJob("assets", "Windows/Assets", destination);
	}

	[Fact]
	public void DownloadFtpFileReturnsTheWholeFile()
	{
		var request = (FtpWebRequest)WebRequest.Create(Environment.GetEnvironmentVariable("BRALALOR_FTP_URL") + "Windows/Editor/Data/level0.dat");
		// Uses the same server address and credentials from the environment that the launcher
		// reads.
		request.Credentials = new NetworkCredential(Environment.GetEnvironmentVariable("BRALALOR_FTP_USER"), Environment.GetEnvironmentVariable("BRALALOR_FTP_PASSWORD"));
		Assert.Equal(File.ReadAllBytes(Served("Windows/Editor") + "Data/level0.dat"), DownloadManager.DownloadFtpFile(request));
	}

	[Fact]
	public void IntegrityCheckFindsEachListedSizeOnTheServer()
	{
		Start();
		string[] paths = Listed("Windows/Editor").Select(f => f[0]).ToArray();
		host.Execute("ftp-check");
		// Waits for the check to print each listed path followed by its "SUCESS!" marker, then
		// requires that no line reported a mismatch.
		RunUntil(() => paths.All(p => output.ToString().Contains(p + "SUCESS!")));
		Assert.DoesNotContain("WRONG", output.ToString());
	}
}

public class AccountTests : ServiceTest
{
	[Fact]
	public void LogInRegisterAndLogOutEachRaiseTheirEventAndTheTokenIsKept()
	{
		Start();
		Do("account-login tester secret");
		AwaitLine("[account] logged in as tester, token ");
		Assert.NotEmpty(BralalorUser.Token);
		Assert.Contains("token " + BralalorUser.Token, output.ToString());
		// A random name so registering does not collide with an account left by an earlier run.
		string name = "new" + Guid.NewGuid().ToString("N").Substring(0, 8);
		Do("account-register " + name + " " + name + "@example.com pass1");
		AwaitLine("[account] registered " + name + ", token ");
		Do("account-logout");
		AwaitLine("[account] logged out");
	}

	[Fact]
	public void AWrongPasswordRaisesTheErrorEventWithTheServersError()
	{
		Start();
		Do("account-login tester wrong");
		AwaitLine("[account] login failed: Invalid username or password");
		// The constructor cleared prefs, so a failed login must leave the token empty.
		Assert.Empty(BralalorUser.Token);
	}

	[Fact]
	public void UserInfoFileIsWrittenAndDeletedAndUserPrefsAreKeptAndReset()
	{
		// The folder is deleted afterwards only when this test created it.
		string files = Path.GetFullPath(Path.Combine(Application.dataPath, "../../Files"));
		bool made = !Directory.Exists(files);
		Directory.CreateDirectory(files);
		try
		{
			BralalorUserEncoding.SetUserInfo("tester|secret");
			Assert.Equal("tester|secret", File.ReadAllText(files + "/data.vox"));
			// An empty value removes the file rather than writing an empty one.
			BralalorUserEncoding.SetUserInfo(string.Empty);
			Assert.False(File.Exists(files + "/data.vox"));
		}
		finally
		{
			if (made)
			{
				Directory.Delete(files, true);
			}
		}
		BralalorUser.Username = "tester";
		BralalorUser.Password = "secret";
		BralalorUser.Token = "abc";
		// The password is not written to PlayerPrefs, yet the next assertion shows it is still
		// held in memory.
		Assert.Equal(new[] { "tester", "", "abc" }, new[] { "BralalorUsername", "BralalorPassword", "BralalorUserToken" }.Select(k => PlayerPrefs.GetString(k)));
		Assert.Equal("secret", BralalorUser.Password);
		BralalorUser.Reset();
		Assert.Equal(new[] { "", "", "" }, new[] { BralalorUser.Username, BralalorUser.Password, BralalorUser.Token });
	}
}

public class ProgramTests : ServiceTest
{
	[Fact]
	public void LaunchPlayerStartsTheBundledViewerIntoTheWorldAndLaunchEditorTheEditor()
	{
		Start();
		BralalorUser.Username = "tester";
		BralalorUser.Password = "secret";
		Launcher.Instance.LaunchPlayer("Wld0000001");
		// Waits on the last argument the viewer logs, so the earlier lines are complete when
		// checked.
		RunUntil(() => Launched().Contains("  arg: -worldid=Wld0000001\n"));
		Assert.Contains("BralalorViewer started\n", Launched());
		// The three arguments must appear together and in this order.
		Assert.Contains("  arg: -password=secret\n  arg: -viewermode=direct\n  arg: -worldid=Wld0000001\n", Launched());
		Launcher.Instance.LaunchEditor();
		RunUntil(() => Launched().Contains("BralalorDesktop started\n"));
	}

	[Fact]
	public void RunExecutablesReturnsTheInstalledProgramsExitCode()
	{
		Start();
		string program = FileManagmentData.installPath + "Tools/exitthree.exe";
		Directory.CreateDirectory(Path.GetDirectoryName(program));
		// A shell script under an .exe name, made executable, placed where
		// RunExecutables("exitthree") looks it up; its exit code 3 must come back.
		File.WriteAllText(program, "#!/bin/sh\nexit 3\n");
		File.SetUnixFileMode(program, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
		Assert.Equal(3, ExecutionManager.instance.RunExecutables("exitthree"));
	}
}

public class DataTests : ServiceTest
{
	[Fact]
	public void Md5OfAFileAndOfAFolderOverItsPathsAndContents()
	{
		string folder = Fresh("md5");
		File.WriteAllText(folder + "a.txt", "hello");
		Directory.CreateDirectory(folder + "sub");
		File.WriteAllText(folder + "sub/B.txt", "world");
		// The well-known MD5 of "hello".
		Assert.Equal("5d41402abc4b2a76b9719d911017c592", FileManagmentData.CreateMd5ForFile(folder + "a.txt"));
		// The folder hash covers each file's relative path in lowercase followed by its content,
		// a.txt before sub/b.txt. So "sub/B.txt" contributes "sub/b.txtworld".
		string expected = Md5(Encoding.UTF8.GetBytes("a.txthellosub/b.txtworld"));
		// Fresh returns a trailing slash; the folder is passed without it.
		Assert.Equal(expected, FileManagmentData.CreateMd5ForFolder(folder.TrimEnd('/')));
		File.WriteAllText(folder + "sub/B.txt", "World");
		// Changing content case changes the hash, while path case did not.
		Assert.NotEqual(expected, FileManagmentData.CreateMd5ForFolder(folder.TrimEnd('/')));
	}

	[Fact]
	public void XmlNodePathLookUpsPushAndPop()
	{
		XMLNode first = new XMLNode { ["name"] = "first" }, second = new XMLNode { ["name"] = "second" };
		XMLNodeList list = new XMLNodeList();
		// Push returns the list's new count.
		Assert.Equal(1, list.Push(first));
		Assert.Equal(2, list.Push(second));
		// As the XML parser lays a document out: each child element in a list under its tag.
		XMLNode root = new XMLNode { ["a"] = new XMLNodeList { new XMLNode { ["list"] = list } } };
		// Segments are separated by '>'; a number indexes a list, a name looks up a node key.
		Assert.Equal("second", root.GetValue("a>0>list>1>name"));
		Assert.Same(first, root.GetNode("a>0>list>0"));
		Assert.Same(list, root.GetNodeList("a>0>list"));
		Assert.Same(second, list.Pop());
		Assert.Equal(new object[] { first }, list.ToArray());
	}
}

public class AppDownloadTests : ServiceTest
{
	private const string Fast = "http://127.0.0.1:18765/apps/BralalorDesktop.zip";

	[Fact]
	public void DownloadTokenIsCorrectOnlyForThisVersion()
	{
		Start();
		WWWFilesServices files = WWWFilesServices.instance;
		// No token is installed yet.
		Assert.False(files.CheckIfDownloadWasCorrect("TestApp", "1.0", out string text));
		Install("TestApp", "BralalorViewer.exe", "0.9");
		// A token for another version is not accepted.
		Assert.False(files.CheckIfDownloadWasCorrect("TestApp", "1.0", out text));
		Install("TestApp", "BralalorViewer.exe", "1.0");
		Assert.True(files.CheckIfDownloadWasCorrect("TestApp", "1.0", out text));
		// The out text is the token file's content.
		Assert.Equal("1.0-OK-RESETALL", text);
	}

	[Fact]
	public void ADownloadIsCurrentAtOnceAndWhenTheFastOneEndsTheHangingOneIsCurrentAgain()
	{
		Start();
		WWWFilesServices files = WWWFilesServices.instance;
		using TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		// The listener is started but never answers, so this download keeps running for the whole
		// test.
		files.StartDownload(HangingUrl(listener), "slow", _ => { });
		Download hanging = files.currentDownloadInProgress;
		Assert.NotNull(hanging);
		Assert.True(files.IsADownloadInProgress("slow"));
		string saved = null;
		files.StartDownload(Fast, "fast", path => saved = path);
		// The newest download becomes current at once.
		Assert.NotSame(hanging, files.currentDownloadInProgress);
		RunUntil(() => saved != null);
		// When the fast download finishes, the one started before it becomes current again.
		Assert.Same(hanging, files.currentDownloadInProgress);
		Assert.False(files.IsADownloadInProgress("fast"));
		Assert.True(files.IsADownloadInProgress("slow"));
	}

	[Fact]
	public void AFailedDownloadIsDroppedWithoutCompleting()
	{
		Start();
		WWWFilesServices files = WWWFilesServices.instance;
		bool completed = false;
		// The HTTP server does not serve this file, so the callback must never run.
		files.StartDownload("http://127.0.0.1:18765/apps/Missing.zip", "gone", _ => completed = true);
		RunUntil(() => !files.IsADownloadInProgress("gone"));
		Assert.Null(files.currentDownloadInProgress);
		Assert.False(completed);
	}

	[Fact]
	public void CatalogueStaysEmptyWhenItCannotBeRead()
	{
		// The variable is process-wide, so finally restores the shared catalogue path for the
		// tests that follow.
		Environment.SetEnvironmentVariable("PARSE_DATA_FILE", Path.Combine(Servers.Work, "missing.json"));
		try
		{
			Start();
			AwaitLine("[error] Could not load the game info");
			Assert.False(ObjectsParseManager.instance.allLoaded);
			Assert.Empty(ObjectsParseManager.instance.allGameInfo);
		}
		finally
		{
			Environment.SetEnvironmentVariable("PARSE_DATA_FILE", Servers.Data);
		}
	}
}

public class UISystemTests : LauncherTest
{
	/// <summary>
	/// A bare interface with nothing to initialize, just enough to register in the manager.
	/// </summary>
	private class Panel : CanvasInterface
	{
		public override void Initialize()
		{
		}
	}

	private static Panel Make(GameObject parent)
	{
		GameObject gameObject = new GameObject("Panel");
		gameObject.transform.SetParent(parent.transform, false);
		// Left inactive so the manager decides when it is shown.
		gameObject.SetActive(false);
		return gameObject.AddComponent<Panel>();
	}

	[Fact]
	public void AKeyWithNoScreenIsPassedOverAndRemovingItKeepsTheScreensInStep()
	{
		PlayerLoop.Clear();
		GameObject scene = new GameObject("Scene");
		// Inactive while its fields are set, so the manager's startup sees the complete map once
		// the scene is activated.
		scene.SetActive(false);
		UIManager ui = scene.AddComponent<UIManager>();
		ui.allInterfaces = new CanvasInterfaces();
		// A key whose value is null; startup must skip it rather than fail.
		ui.allInterfaces.Add("Gone", null);
		Panel first = Make(scene);
		first.ui_id = "First";
		ui.allInterfaces.Add("First", first);
		ui.firstCanvasInterface = "First";
		scene.SetActive(true);
		// One frame is enough for the first interface to be shown.
		PlayerLoop.RunFrame();
		Assert.True(first.gameObject.activeSelf);
		ui.allInterfaces.Remove("Gone");
		Panel second = Make(scene);
		// SetValue replaces the panel under the key, so the old panel is no longer among the
		// values.
		ui.allInterfaces.SetValue("First", second);
		Assert.False(ui.allInterfaces.ContainsValue(first));
		Assert.Same(second, ui.allInterfaces.GetValueByKey("First"));
	}
}
