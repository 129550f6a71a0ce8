using System;
using UnityEngine.UI;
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

	[Fact]
	public void WrongPasswordAndEmptyFieldShowTheBackendsMessage()
	{
		Start();
		Do("type UserName tester", "type Password wrong", "click LogIn");
		RunUntil(() => Shows("ErrorMessage: \"Invalid username/password.\""));
		Do("type Password", "click LogIn");
		RunUntil(() => Shows("ErrorMessage: \"password is required.\""));
	}

	[Fact]
	public void RememberMeLogsInByItselfOnTheNextStart()
	{
		Start();
		Do("type UserName tester", "type Password secret", "toggle RememberMe", "click LogIn");
		RunUntil(() => Shows("[MainPanel]"));
		Start();
		RunUntil(() => Shows("[MainPanel]"));
	}

	[Fact]
	public void GuestEntersTheMainWindow()
	{
		Start();
		Do("click Guest");
		RunUntil(() => Shows("[MainPanel]"));
	}

	[Fact]
	public void RegisterShowsEachMessageThenReturnsToLoginAndLogsIn()
	{
		string name = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
		Start();
		Do("click Register");
		RunUntil(() => Shows("[RegisterPopUp]"));
		Do("type NewUserName " + name, "type Email " + name + "@example.com", "type NewPassword pw1", "type VerifyPassword pw2", "click SignUp");
		RunUntil(() => Shows("RegisterError: \"Passwords wont match\""));
		Do("type VerifyPassword pw1", "type Email not-an-email", "click SignUp");
		RunUntil(() => Shows("RegisterError: \"Please insert a valid email in the form email@example.com\""));
		Do("type NewUserName tester", "type Email " + name + "@example.com", "click SignUp");
		RunUntil(() => Shows("RegisterError: \"Account already exists for this username.\""));
		Do("type NewUserName " + name, "click SignUp");
		RunUntil(() => Shows("[MainPanel]"));
		Assert.Equal(name, BralalorUser.Username);
	}

	[Fact]
	public void ForgotPasswordShowsUnknownEmailThenReturnsToLogin()
	{
		Start();
		Do("click ForgotPassword");
		RunUntil(() => Shows("[RetrievePasswordPopUp]"));
		Do("type RecoveryEmail nobody@example.com", "click Send");
		RunUntil(() => Shows("RetrieveError: \"No user found with email nobody@example.com.\""));
		Do("type RecoveryEmail tester@example.com", "click Send");
		RunUntil(() => Shows("[LoginPopUp]") && !Shows("[RetrievePasswordPopUp]"));
	}

	[Fact]
	public void TabMovesToTheNextFieldAndReturnLogsIn()
	{
		Start();
		Do("type UserName tester", "key tab");
		Assert.Contains("Password: [] (selected)", host.Screen());
		host.Find("Password").GetComponent<InputField>().text = "secret";
		Do("key return");
		RunUntil(() => Shows("[MainPanel]"));
	}

	[Fact]
	public void VersionInfoAppearsOnHoverWithVersionAndHashFilledIn()
	{
		Start();
		Assert.DoesNotContain("VersionText", host.Screen());
		Do("hover VersionButton");
		RunUntil(() => Shows("VersionText: \"Version "));
		Assert.DoesNotContain("%ver%", host.Screen());
		Assert.DoesNotContain("%hash%", host.Screen());
		Do("leave VersionButton");
		RunUntil(() => !Shows("VersionText"));
	}

	[Fact]
	public void UrlButtonOpensItsPage()
	{
		Start();
		Do("click Website");
		Assert.Contains("[browser] open https://example.com/", output.ToString());
	}
}
