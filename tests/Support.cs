using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The stand-in servers on test ports, a home folder of the tests' own, and the settings that point
/// the launcher at them; started once for all tests.
/// </summary>
public sealed class Servers : IDisposable
{
	public const string Viewer = "Uq6EUb06yy";
	public const string Creator = "xZ0I2WgAGa";
	public static readonly string Repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
	public static readonly string Work = Directory.CreateTempSubdirectory("launcher-tests").FullName;
	public static readonly string ProgramLog = Path.Combine(Work, "programs.log");
	public static readonly string Data = Path.Combine(Work, "parse-data.json");
	private readonly Process servers;

	public Servers()
	{
		Environment.SetEnvironmentVariable("HOME", Path.Combine(Work, "home"));
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
		Directory.CreateDirectory(Path.Combine(Work, "home", ".config"));
		File.WriteAllText(Data, File.ReadAllText(Path.Combine(Repo, "stubs/servers/parse-data.json")).Replace("127.0.0.1:8765", "127.0.0.1:18765"));
		Environment.SetEnvironmentVariable("PARSE_DATA_FILE", Data);
		Environment.SetEnvironmentVariable("BRALALOR_FTP_URL", "ftp://127.0.0.1:12121/");
		Environment.SetEnvironmentVariable("BRALALOR_FTP_USER", "tests-ftp");
		Environment.SetEnvironmentVariable("BRALALOR_FTP_PASSWORD", "tests-ftp-secret");
		Environment.SetEnvironmentVariable("BRALALOR_AUTH_URL", "http://127.0.0.1:18765/v1/auth/");
		Environment.SetEnvironmentVariable("BRALALOR_PROGRAM_LOG", ProgramLog);
		servers = Process.Start(new ProcessStartInfo("/usr/bin/python3", "stubs/servers/servers.py " + Path.Combine(Work, "served") + " --http-port 18765 --ftp-port 12121")
		{
			WorkingDirectory = Repo,
			RedirectStandardOutput = true,
		});
		Assert.Equal("servers ready", servers.StandardOutput.ReadLine());
	}

	public void Dispose()
	{
		servers.Kill();
		servers.WaitForExit();
	}
}

[CollectionDefinition("launcher")]
public class LauncherCollection : ICollectionFixture<Servers>
{
}

/// <summary>
/// The launcher as a user starts it: the scene of example/, run frame by frame.
/// </summary>
[Collection("launcher")]
public abstract class LauncherTest
{
	protected Host host;
	protected readonly StringWriter output = new StringWriter();

	/// <summary>
	/// A first start: no prefs, nothing installed, nothing launched yet.
	/// </summary>
	protected LauncherTest()
	{
		foreach (string folder in new[] { FileManagmentData.installPath, FileManagmentData.tokenPath, FileManagmentData.downloadPath, Path.Combine(Servers.Work, "home", ".config", "unity3d") })
		{
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}
		File.Delete(Servers.ProgramLog);
	}

	protected void Start()
	{
		Console.SetOut(TextWriter.Synchronized(output));
		host = new Host(Console.Out);
		RunUntil(() => Shows("[LoginPopUp]"));
		PlayerLoop.RunFrame();
	}

	protected void Do(params string[] commands)
	{
		foreach (string command in commands)
		{
			host.Execute(command);
			PlayerLoop.RunFrame();
		}
	}

	/// <summary>
	/// Runs frames until the condition holds, failing after the timeout.
	/// </summary>
	protected void RunUntil(Func<bool> condition, double seconds = 10)
	{
		var clock = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out; screen:\n" + host.Screen() + "\noutput:\n" + output);
			PlayerLoop.RunFrame();
			Thread.Sleep(10);
		}
	}

	/// <summary>
	/// Runs frames until the screen shows the text with no backdrop up, as a user waits for the
	/// loader to go before the next click.
	/// </summary>
	protected void RunUntilSettled(string text)
	{
		RunUntil(() => Shows(text) && !Shows("UI_System_bck"));
	}

	protected bool Shows(string text)
	{
		return host.Screen().Contains(text);
	}

	protected string Launched()
	{
		return File.Exists(Servers.ProgramLog) ? File.ReadAllText(Servers.ProgramLog) : string.Empty;
	}

	protected void LogIn()
	{
		Start();
		Do("type UserName tester", "type Password secret", "click LogIn");
		RunUntilSettled("[MainPanel]");
	}

	/// <summary>
	/// An app installed as the launcher leaves it: its program, and the token for a version.
	/// </summary>
	protected static void Install(string appId, string program, string version)
	{
		Directory.CreateDirectory(FileManagmentData.installPath + appId);
		File.Copy(Path.Combine(Servers.Repo, "stubs/programs", program), FileManagmentData.installPath + appId + "/" + program, true);
		Directory.CreateDirectory(FileManagmentData.tokenPath + appId);
		File.WriteAllText(FileManagmentData.tokenPath + appId + "/" + FileManagmentData.tokenFileName, version + "-OK-RESETALL");
	}

	/// <summary>
	/// An address that takes the connection and never answers, so a download through it keeps running.
	/// </summary>
	protected static string HangingUrl(TcpListener listener)
	{
		listener.Start();
		return "http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "/slow.zip";
	}

	/// <summary>
	/// Answers the download that HangingUrl holds: the file, in full.
	/// </summary>
	protected static void Serve(TcpListener listener, string file)
	{
		using TcpClient client = listener.AcceptTcpClient();
		NetworkStream stream = client.GetStream();
		var request = new StreamReader(stream);
		while (!string.IsNullOrEmpty(request.ReadLine()))
		{
		}
		byte[] body = File.ReadAllBytes(file);
		stream.Write(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
		stream.Write(body);
	}
}
