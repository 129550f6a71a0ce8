using Xunit;

public class LoginTests : LauncherTest
{
	[Fact]
	public void StartOpensLoginWindowFetchesCatalogueAndChecksConnection()
	{
		Start();
		RunUntil(() => ObjectsParseManager.instance.allLoaded && host.Find("NoConnectionIcon") != null);
		Assert.Contains("=== window 365x450 ===\n[LoginPopUp]", host.Screen());
		Assert.Equal(new[] { Servers.Viewer, Servers.Creator }, ObjectsParseManager.instance.allGameInfo.Keys);
	}

	[Fact]
	public void LogInOpensMainWindowAtEightyFivePercentOfScreenHeight()
	{
		LogIn();
		Assert.Contains("=== window 1237x918 ===", host.Screen());
		Assert.Equal("tester", BralalorUser.Username);
	}
}
