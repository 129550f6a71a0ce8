/*
 * Builds the launcher's object tree in code and returns its root to Host. Everything goes under a
 * root kept inactive until the end, so components are activated only after all their fields are
 * wired. Panels are also created inactive and registered with UIManager under their ui_id and a
 * layer. Small helpers make named children, labelled buttons, input fields and labels, and Set
 * fills serialized fields by reflection. The child order set here is the order in which Host's
 * text screen lists objects, and the one its backdrop check compares.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Modules.FTPServices;
using Modules.UISystem;
using Modules.WWWServices;

/// <summary>
/// The launcher's scene, made in code as Unity would load it: every object is built under an
/// inactive root with its fields wired as the inspector holds them, then the root is activated.
/// </summary>
public static class LauncherScene
{
	public static GameObject Build()
	{
		GameObject scene = new GameObject("Scene");
		scene.SetActive(false);

		GameObject launcher = Make("Launcher", scene.transform);
		launcher.AddComponent<Launcher>();
		launcher.AddComponent<CoroutineManager>();
		UIManager ui = launcher.AddComponent<UIManager>();
		ui.allInterfaces = new CanvasInterfaces();
		// Must equal one of the ids passed to Panel below.
		ui.firstCanvasInterface = "LoginPopUp";
		launcher.AddComponent<ObjectsParseManager>();
		launcher.AddComponent<UserParseManager>();
		launcher.AddComponent<WWWFilesServices>();
		launcher.AddComponent<DownloadManager>();
		launcher.AddComponent<BralalorUserManager>();
		launcher.AddComponent<ExecutionManager>();
		// Host builds its pointer events with EventSystem.current and reads the selection from it.
		Make("EventSystem", scene.transform).AddComponent<EventSystem>();

		Transform canvas = Make("Canvas", scene.transform).transform;
		Transform prefabs = Make("Prefabs", scene.transform).transform;
		// Kept inactive so the tab template is never shown and Host's Visible skips it.
		prefabs.gameObject.SetActive(false);

		// Layers used here: 0 for the full screens, 1 loader, 2 generic popup, 3 download panel, 4
		// top bar, 5 install popup.
		LoginPanel login = Panel<LoginPanel>(ui, canvas, "LoginPopUp", 0);
		login.userText = Field(login.transform, "UserName");
		login.passText = Field(login.transform, "Password");
		login.rememberMe = Make("RememberMe", login.transform).AddComponent<Toggle>();
		// Kept because the InputNavigator below takes it as its enter button.
		Button logIn = Btn(login.transform, "LogIn", "Log in", login.Login);
		Btn(login.transform, "Guest", "Enter as guest", login.EnterAsGuest);
		Btn(login.transform, "ForgotPassword", "Forgot password?", login.ForgotMyPassword);
		Btn(login.transform, "Register", "Register", login.Register);
		login.errorMessage = Label(login.transform, "ErrorMessage", string.Empty);
		login.noConnectionIcon = Make("NoConnectionIcon", login.transform);
		login.noConnectionIcon.AddComponent<Image>();
		login.gameObject.AddComponent<InputNavigator>().enterButton = logIn;
		URLButton website = Make("Website", login.transform).AddComponent<URLButton>();
		website.UrlToOpen = "https://example.com/";
		Label(website.transform, "WebsiteLabel", "Website");
		VersionButton version = Make("VersionButton", login.transform).AddComponent<VersionButton>();
		version.versionData = VersionOfBuild();
		version.informationGroup = Make("VersionInfo", version.transform).AddComponent<CanvasGroup>();
		// At alpha 0, Host's Visible hides this group and VersionText under it.
		version.informationGroup.alpha = 0f;
		Label(version.informationGroup.transform, "VersionText", "Version %ver% (%hash%)");

		RegisterPanel register = Panel<RegisterPanel>(ui, canvas, "RegisterPopUp", 0);
		register.userText = Field(register.transform, "NewUserName");
		register.emailText = Field(register.transform, "Email");
		register.passText = Field(register.transform, "NewPassword");
		register.passVerifyText = Field(register.transform, "VerifyPassword");
		Btn(register.transform, "SignUp", "Sign up", register.RegisterUser);
		Btn(register.transform, "RegisterBack", "Back", register.BackToLogin);
		register.errorMessage = Label(register.transform, "RegisterError", string.Empty);

		RetrievePasswordPanel retrieve = Panel<RetrievePasswordPanel>(ui, canvas, "RetrievePasswordPopUp", 0);
		retrieve.emailField = Field(retrieve.transform, "RecoveryEmail");
		Btn(retrieve.transform, "Send", "Send", retrieve.RetrievePassword);
		Btn(retrieve.transform, "RetrieveBack", "Back", retrieve.BackToLogin);
		retrieve.errorMessage = Label(retrieve.transform, "RetrieveError", string.Empty);

		MainPanel main = Panel<MainPanel>(ui, canvas, "MainPanel", 0);
		main.downloadBarColor = new Material();
		// These fields are set through Set, which reaches them whether public or private.
		Set(main, "startViewerBtn", AppButton(main.transform, "Viewer"));
		Set(main, "startCreatorBtn", AppButton(main.transform, "Creator"));
		Set(main, "featuredMapsLayout", Make("FeaturedWorlds", main.transform).AddComponent<GridLayoutGroup>());
		Set(main, "videosLayout", Make("Videos", main.transform).AddComponent<GridLayoutGroup>());
		Set(main, "tabPrefab", TabPrefab(prefabs));
		// Nested under MainPanel, so these two are hidden whenever MainPanel is inactive.
		DownloadPanel download = Panel<DownloadPanel>(ui, main.transform, "DownloadPanel", 3);
		download.downloadingDetail = Label(download.transform, "DownloadDetail", string.Empty);
		download.downloadValue = Label(download.transform, "DownloadValue", string.Empty);
		download.downloadBar = Make("DownloadBar", download.transform).AddComponent<Slider>();
		Panel<UserTopbarPanel>(ui, main.transform, "UserTopBarPanel", 4);

		LoadingPanel loader = Panel<LoadingPanel>(ui, canvas, "LoaderPopUp", 1);
		loader.gameObject.AddComponent<CanvasGroup>();
		loader.titleText = Label(loader.transform, "LoaderTitle", "Loading...");
		loader.innerLoader = Make("InnerLoader", loader.transform).AddComponent<Image>();
		loader.outerLoader = Make("OuterLoader", loader.transform).AddComponent<Image>();

		GenericPopUp generic = Panel<GenericPopUp>(ui, canvas, "GenericPopUp", 2);
		generic.title = Label(generic.transform, "PopUpTitle", string.Empty);
		generic.advice = Label(generic.transform, "PopUpAdvice", string.Empty);
		// With null, Btn adds no listener.
		generic.button1 = Btn(generic.transform, "PopUpButton1", string.Empty, null);
		// Relies on Btn creating the label as the button's first child.
		generic.button1Text = generic.button1.transform.GetChild(0).GetComponent<Text>();
		generic.button2 = Btn(generic.transform, "PopUpButton2", string.Empty, null);
		generic.button2Text = generic.button2.transform.GetChild(0).GetComponent<Text>();

		InstallPopUp install = Panel<InstallPopUp>(ui, canvas, "InstallPopUp", 5);
		install.titleText = Label(install.transform, "InstallTitle", string.Empty);
		install.TOSText = Label(install.transform, "Terms", "Terms and Conditions: the software is provided as is.");
		install.acceptButton = Btn(install.transform, "Accept", "Accept", null);
		install.cancelButton = Btn(install.transform, "Cancel", "Cancel", null);

		// Activates everything built above at once.
		scene.SetActive(true);
		return scene;
	}

	private static GameObject Make(string name, Transform parent)
	{
		GameObject gameObject = new GameObject(name);
		// false keeps the local position, rotation and scale as set rather than adjusting them to
		// keep the world position.
		gameObject.transform.SetParent(parent, false);
		return gameObject;
	}

	private static T Panel<T>(UIManager ui, Transform parent, string id, int layer) where T : CanvasInterface
	{
		// Created inactive, so a panel shows only once something activates it.
		GameObject gameObject = Make(id, parent);
		gameObject.SetActive(false);
		T panel = gameObject.AddComponent<T>();
		panel.ui_id = id;
		panel.layer = layer;
		ui.allInterfaces.Add(id, panel);
		return panel;
	}

	private static Text Label(Transform parent, string name, string text)
	{
		Text label = Make(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	private static InputField Field(Transform parent, string name)
	{
		return Make(name, parent).AddComponent<InputField>();
	}

	private static Button Btn(Transform parent, string name, string text, UnityAction onClick)
	{
		Button button = Make(name, parent).AddComponent<Button>();
		// The label is named after the button with "Label" appended, so Host can reach the button
		// by its shown text.
		Label(button.transform, name + "Label", text);
		if (onClick != null)
		{
			button.onClick.AddListener(onClick);
		}
		return button;
	}

	/// <summary>
	/// GameButtons and its Button share one object; the update badge starts inactive.
	/// </summary>
	private static GameButtons AppButton(Transform parent, string app)
	{
		GameButtons buttons = Make(app + "Button", parent).AddComponent<GameButtons>();
		buttons.button = buttons.gameObject.AddComponent<Button>();
		Label(buttons.transform, app + "Label", app);
		GameObject badge = Make(app + "UpdateBadge", buttons.transform);
		badge.AddComponent<Image>();
		badge.SetActive(false);
		buttons.updateNotification = (RectTransform)badge.transform;
		return buttons;
	}

	private static VideosTabs TabPrefab(Transform prefabs)
	{
		// Under the inactive Prefabs, so the template itself never shows.
		GameObject tab = Make("Tab", prefabs);
		tab.AddComponent<Button>();
		VideosTabs tabs = tab.AddComponent<VideosTabs>();
		Set(tabs, "animator", tab.AddComponent<Animator>());
		Set(tabs, "mainImage", Make("TabImage", tab.transform).AddComponent<Image>());
		Set(tabs, "title", Label(tab.transform, "TabTitle", string.Empty));
		Set(tabs, "detail", Label(tab.transform, "TabDetail", string.Empty));
		return tabs;
	}

	/// <summary>
	/// The version asset: this build's version and the commit it was built from.
	/// </summary>
	private static VersionData VersionOfBuild()
	{
		// For example, "1.4.2+abcdef1234" gives version "1.4.2" and hash "abcdef1"; with no
		// attribute the version is "1.0.0" and the hash "unknown".
		string built = typeof(Launcher).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "1.0.0";
		string[] parts = built.Split('+');
		VersionData data = new VersionData();
		data.versionNumber = parts[0];
		data.commitHash = parts.Length > 1 ? parts[1].Substring(0, Math.Min(7, parts[1].Length)) : "unknown";
		return data;
	}

	/// <summary>
	/// Sets a serialized field, private ones included, as the inspector does.
	/// </summary>
	private static void Set(object target, string field, object value)
	{
		// GetField finds only fields on the object's runtime type, not private ones declared on a
		// base class; a wrong name makes it return null and the call throw.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}
