/*
 * Drives the launcher's login window through the base test's commands (type, click, toggle, key,
 * hover) and checks what it prints and stores. The cases cover the start itself, password login,
 * remembered credentials, guest entry, registration, password recovery, keyboard navigation, the
 * version tooltip and a link button. Most tests call Start and then poll with RunUntil or
 * RunUntilSettled until the expected text is on the printed screen. One test runs example/start.sh
 * twice in a separate process with its own home folder, to check what carries from one start to
 * the next.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests : LauncherTest
{
	[Fact]
	public void StartOpensLoginWindowFetchesCatalogueAndChecksConnection()
	{
		Start();
		RunUntil(() => ObjectsParseManager.instance.allLoaded && host.Find("NoConnectionIcon") != null);
		// The start window is 365x450, and the login panel is the first thing printed inside it.
		Assert.Contains("=== window 365x450 ===\n[LoginPopUp]", host.Screen());
		// Both keys must be present, the viewer before the creator.
		Assert.Equal(new[] { Servers.Viewer, Servers.Creator }, ObjectsParseManager.instance.allGameInfo.Keys);
	}

	[Fact]
	public void LogInOpensMainWindowAtEightyFivePercentOfScreenHeight()
	{
		LogIn();
		// 918 is 85% of the 1080 screen height (1080 × 0.85 = 918).
		Assert.Contains("=== window 1237x918 ===", host.Screen());
		Assert.Equal("tester", BralalorUser.Username);
		// The password must not be left under PassText after this login.
		Assert.Equal(string.Empty, PlayerPrefs.GetString("PassText"));
	}

	[Fact]
	public void WrongPasswordAndEmptyFieldShowTheBackendsMessage()
	{
		Start();
		Do("type UserName tester", "type Password wrong", "click LogIn");
		RunUntilSettled("ErrorMessage: \"Invalid username/password.\"");
		// The second attempt has an empty password field, so the backend's required-field message
		// must show.
		Do("type Password", "click LogIn");
		RunUntil(() => Shows("ErrorMessage: \"password is required.\""));
	}

	[Fact]
	public void RememberMeLogsInByItselfOnTheNextStart()
	{
		Start();
		Do("type UserName tester", "type Password secret", "toggle RememberMe", "click LogIn");
		RunUntil(() => Shows("[MainPanel]"));
		// This second Start gets no typing, so reaching the main panel depends on what RememberMe
		// stored in the first run.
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
		// A fresh name of eight hex digits from a new Guid, so it does not collide with an account
		// made by an earlier run.
		string name = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
		Start();
		Do("click Register");
		RunUntil(() => Shows("[RegisterPopUp]"));
		// The errors come in order: mismatched passwords, then a bad email, then a taken name.
		// Each step repairs the field the last message named and breaks at most one other, so each
		// message traces to a single field.
		Do("type NewUserName " + name, "type Email " + name + "@example.com", "type NewPassword pw1", "type VerifyPassword pw2", "click SignUp");
		RunUntilSettled("RegisterError: \"Passwords wont match\"");
		Do("type VerifyPassword pw1", "type Email not-an-email", "click SignUp");
		RunUntilSettled("RegisterError: \"Please insert a valid email in the form email@example.com\"");
		Do("type NewUserName tester", "type Email " + name + "@example.com", "click SignUp");
		RunUntilSettled("RegisterError: \"Account already exists for this username.\"");
		Do("type NewUserName " + name, "click SignUp");
		RunUntil(() => Shows("[MainPanel]"));
		Assert.Equal(name, BralalorUser.Username);
	}

	[Fact]
	public void ARegisteredAccountLogsInByItselfOnTheNextStart()
	{
		// PlayerPrefs live under the application-data folder, which is $HOME/.config on Linux, so
		// this home keeps both runs' preferences together and apart from the in-process tests.
		string home = Path.Combine(Servers.Work, "start-home");
		Directory.CreateDirectory(Path.Combine(home, ".config"));
		Assert.Contains("[RegisterPopUp]", RunTheStart(home, "click Register", "type NewUserName newbie", "type Email newbie@example.com",
			"type NewPassword pw", "type VerifyPassword pw", "click SignUp", "wait 3"));
		// The second run gets no login input, so the main window proves the new account was
		// remembered.
		Assert.Contains("=== window 1237x918 ===\n[MainPanel]", RunTheStart(home, "wait 3"));
	}

	/// <summary>
	/// bash example/start.sh with this home folder, the commands typed on its input; what it printed.
	/// </summary>
	private static string RunTheStart(string home, params string[] commands)
	{
		var start = new ProcessStartInfo("bash", "example/start.sh")
		{
			WorkingDirectory = Servers.Repo,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		start.Environment["HOME"] = home;
		// The ports differ from the 18765 the shared test data points at.
		start.Environment["HTTP_PORT"] = "28765";
		start.Environment["FTP_PORT"] = "22121";
		using Process process = Process.Start(start);
		process.StandardInput.Write(string.Join("\n", commands) + "\n");
		// Closing input gives the script end-of-file after the last command. Reading all output
		// before WaitForExit keeps a full pipe from blocking the child.
		process.StandardInput.Close();
		string printed = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return printed;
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
		// The retrieval panel must be gone, not merely the login panel shown beside it.
		RunUntil(() => Shows("[LoginPopUp]") && !Shows("[RetrievePasswordPopUp]"));
	}

	[Fact]
	public void TabMovesToTheNextFieldAndReturnLogsIn()
	{
		Start();
		Do("type UserName tester", "key tab");
		// Right after Tab, the Password field is the selected one and is still empty.
		Assert.Contains("Password: [] (selected)", host.Screen());
		// The password is set on the field directly, so Return is the only command that can start
		// the login.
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
		// Both placeholders must have been replaced in the shown text.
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
