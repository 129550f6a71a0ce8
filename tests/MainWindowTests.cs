/*
 * Drives the main window after login: featured worlds, video tabs, installing the viewer and the
 * creator behind the terms pop-up, updating an older install, and two downloads at once.
 * InstallThroughTheTerms is the shared path. The app button opens the terms, Accept starts the
 * download panel, and Ok on the Finished pop-up brings the button back. Launches are checked
 * through the arguments the started app printed. One test serves the viewer archive from its own
 * listener, holding that download open while the creator installs.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System;
using Xunit;

public class MainWindowTests : LauncherTest
{
	private void InstallThroughTheTerms(string button)
	{
		Do("click " + button);
		RunUntil(() => Shows("[InstallPopUp]"));
		Do("click Accept");
		RunUntil(() => Shows("[DownloadPanel]"));
		RunUntil(() => Shows("PopUpTitle: \"Finished\""));
		Do("click Ok");
		// The trailing line break means nothing else, such as a badge, may follow the button on
		// its line.
		RunUntil(() => Shows(button + ": button\n"));
	}

	[Fact]
	public void FeaturedWorldsShowScreenshotAndNameAndStartTheViewerIntoThatWorld()
	{
		Install(Servers.Viewer, "BralalorViewer.exe", "1.0.0");
		LogIn();
		RunUntil(() => Shows("TabTitle: \"Harbour Town\"") && Shows("TabTitle: \"Sunny Plaza\""));
		// The screenshot's size as printed, taken from its image header.
		Assert.Contains("TabImage: image 64x36", host.Screen());
		Assert.DoesNotContain("Empty Test Room", host.Screen());
		Do("click Sunny Plaza");
		// The world id of the clicked tab must reach the viewer's arguments.
		RunUntil(() => Launched().Contains("  arg: -worldid=Wld0000001"));
		Assert.Contains("  arg: -password=secret\n  arg: -viewermode=direct\n", Launched());
	}

	[Fact]
	public void EachVideoTabOpensItsPage()
	{
		LogIn();
		Do("click Placement Modes", "click Uploading A World");
		Assert.Contains("[browser] open https://vimeo.com/142322553", output.ToString());
		Assert.Contains("[browser] open https://vimeo.com/144294865", output.ToString());
	}

	[Fact]
	public void ViewerShowsTermsCancelLeavesNothingAcceptInstallsThenStartsIt()
	{
		LogIn();
		Do("click ViewerButton");
		RunUntil(() => Shows("[InstallPopUp]"));
		Do("click Cancel");
		RunUntil(() => !Shows("[InstallPopUp]") && Shows("ViewerButton: button\n"));
		// Cancel must leave no install folder behind.
		Assert.False(Directory.Exists(FileManagmentData.installPath + Servers.Viewer));
		InstallThroughTheTerms("ViewerButton");
		Do("click ViewerButton");
		RunUntil(() => Launched().Contains("BralalorViewer started"));
		// The exact argument order: token, fullscreen flag, the 1920x1080 display size, then the
		// credentials.
		Assert.Contains("  arg: 1.0.0-OK-RESETALL\n  arg: -screen-fullscreen\n  arg: 1\n  arg: -screen-width\n  arg: 1920\n  arg: -screen-height\n  arg: 1080\n  arg: -username=tester\n  arg: -password=secret\n", Launched());
	}

	[Fact]
	public void CreatorInstallsThenStartsWithThePlayerPath()
	{
		LogIn();
		InstallThroughTheTerms("CreatorButton");
		Do("click CreatorButton");
		RunUntil(() => Launched().Contains("BralalorDesktop started"));
		// The creator is given the path of the viewer's executable under the install folder.
		Assert.Contains("  arg: -username=tester\n  arg: -password=secret\n  arg: 1.0.0-OK-RESETALL\n  arg: -PlayerPath=" + FileManagmentData.installPath + Servers.Viewer + "/BralalorViewer.exe\n", Launched());
	}

	[Fact]
	public void OtherInstalledVersionShowsTheBadgeAndUpdatesWithoutTheTerms()
	{
		Install(Servers.Viewer, "BralalorViewer.exe", "0.9.0");
		LogIn();
		Assert.Contains("ViewerUpdateBadge", host.Screen());
		Do("click ViewerButton");
		// terms latches true if the terms pop-up shows on any polled frame before Finished, so
		// even a brief one is caught.
		bool terms = false;
		RunUntil(() => (terms |= Shows("[InstallPopUp]")) || Shows("PopUpTitle: \"Finished\""));
		Assert.False(terms);
		Assert.DoesNotContain("ViewerUpdateBadge", host.Screen());
		// After the update, the token file holds the new version string in place of 0.9.0.
		Assert.Equal("1.0.0-OK-RESETALL", File.ReadAllText(FileManagmentData.tokenPath + Servers.Viewer + "/" + FileManagmentData.tokenFileName));
	}

	[Fact]
	public void DownloadsOfBothAppsRunTogetherEachWithItsOwnTermsAndPopUps()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		string data = Path.Combine(Servers.Work, "hanging-viewer.json");
		// The viewer archive's address is rewritten to this listener, which answers only when
		// Serve is called below, so the viewer download stays in progress meanwhile.
		File.WriteAllText(data, File.ReadAllText(Servers.Data).Replace("http://127.0.0.1:18765/apps/BralalorViewer.zip", HangingUrl(listener)));
		Environment.SetEnvironmentVariable("PARSE_DATA_FILE", data);
		try
		{
			LogIn();
			RunUntil(() => Shows("TabTitle: \"Sunny Plaza\""));
			Do("click Sunny Plaza");
			RunUntil(() => Shows("[InstallPopUp]"));
			Do("click Accept");
			RunUntil(() => Shows("DownloadDetail: \"Downloading " + Servers.Viewer));
			InstallThroughTheTerms("CreatorButton");
			// The creator has finished while the viewer is still downloading.
			Assert.Contains("DownloadDetail: \"Downloading " + Servers.Viewer, host.Screen());
			Do("click ViewerButton");
			RunUntil(() => Shows("PopUpTitle: \"Advice\"\n    PopUpAdvice: \"Please wait until the other download finishes before starting this one.\"\n  PopUpButton1: button\n    PopUpButton1Label: \"Accept\""));
			Do("click PopUpButton1");
			// With the creator removed, its button asks for the terms again, so those terms are
			// open when the viewer finishes.
			Directory.Delete(FileManagmentData.installPath + Servers.Creator, true);
			Do("click CreatorButton");
			RunUntil(() => Shows("[InstallPopUp]"));
			Serve(listener, Path.Combine(Servers.Work, "served/http/apps/BralalorViewer.zip"));
			RunUntil(() => Shows("PopUpAdvice: \"The Bralalor Viewer has been installed\""));
			// The viewer's completion message appears while the creator's terms pop-up stays open.
			Assert.Contains("[InstallPopUp]", host.Screen());
			Do("click Accept");
			// Accepting the terms afterwards must still install the creator.
			RunUntil(() => File.Exists(FileManagmentData.installPath + Servers.Creator + "/BralalorDesktop.exe"));
		}
		finally
		{
			// Puts the shared catalogue back for later tests, even if an assertion failed.
			Environment.SetEnvironmentVariable("PARSE_DATA_FILE", Servers.Data);
			listener.Stop();
		}
	}
}
