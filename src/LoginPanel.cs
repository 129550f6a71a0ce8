/*
 * Drives the login screen: Initialize sizes the window, starts fetching game info, probes
 * connectivity and, if remember-me was saved, fills the fields and logs in at once. Login shows
 * the loader and passes the lowercased username to UserParseManager. On success, ChangeWhenReady
 * waits for every game info to finish loading before switching to MainPanel, while a failure or a
 * timeout hides the loader and shows an error. Results from the login callbacks are handed to
 * CoroutineManager.AddActions rather than applied inside the callback.
 */
using UnityEngine;
using System.Collections;
using Modules.UISystem;
using Parse;
using UnityEngine.UI;

public class LoginPanel : CanvasInterface
{
    public InputField userText;
    public InputField passText;
    public Toggle rememberMe;

    public bool loggedIn = false;
    public string nextlevel;
    public bool curatorMode = false;

    public Text errorMessage;

    public GameObject noConnectionIcon;

    public override void Initialize ()
    {
        Screen.SetResolution (ResolutionManager.LoginWidthWindow, ResolutionManager.LoginHeightWindow, false);
        // Download data from parse
        ObjectsParseManager.instance.FetchAllGameInfo ();

        // Try to Login automatically if remember me is set
        if (PlayerPrefs.GetString ("RememberMe") == bool.TrueString) {
            userText.text = PlayerPrefs.GetString ("UserText", string.Empty);
            passText.text = PlayerPrefs.GetString ("PassText", string.Empty);
            rememberMe.isOn = true;
            Login ();
        }

        StartCoroutine (checkInternetConnection ((isConnected) => {
            noConnectionIcon.SetActive (!isConnected);
        }));
    }

    IEnumerator checkInternetConnection (System.Action<bool> action)
    {
        WWW www = new WWW ("http://parse.com");
        yield return www;
        // Any request error, whatever its kind, counts as offline and shows noConnectionIcon.
        if (www.error != null) {
            action (false);
        } else {
            action (true);
        }
        www.Dispose ();
    }

    public void Login ()
    {
        UIManager.instance.ShowUI<LoadingPanel> ("LoaderPopUp", true).StartAbstractLoading ();
        UserParseManager.Instance.Login (userText.text.ToLower (), passText.text, LoginSuccessful, LoginFail);
    }

    public void EnterAsGuest ()
    {
        UserParseManager.Instance.EnterAsGuest ();

        // Guest entry skips credentials but still waits in ChangeWhenReady for game info before
        // changing screen.
        CoroutineManager.Instance.AddActions (() => {
            StartCoroutine (ChangeWhenReady ());
        });
    }

    public void ForgotMyPassword ()
    {
        UIManager.instance.ChangeToUI<RetrievePasswordPanel> ("RetrievePasswordPopUp");
    }

    public void Register ()
    {
        UIManager.instance.ChangeToUI<RegisterPanel> ("RegisterPopUp");
    }

    public void LoginSuccessful ()
    {
        CoroutineManager.Instance.AddActions (() => {
            StartCoroutine (ChangeWhenReady ());
            // UpdateRememberMe runs right after StartCoroutine while the fields still hold the
            // entered text, because ChangeWhenReady yields at least one frame before clearing
            // them; a failed login never reaches it.
            UpdateRememberMe ();
        });
    }

    public void LoginFail (string message)
    {
        UIManager.instance.HideUI ("LoaderPopUp");
        CoroutineManager.Instance.AddActions (() => {
            errorMessage.text = message;
        });
    }

    IEnumerator ChangeWhenReady ()
    {
        // Wait untill parse complete loading
        float timeOut = 10f;
        bool allLoaded;
        // Each frame, ready means the manager's allLoaded flag and every game info's initialized
        // flag are true; an empty game list leaves only the manager flag. The 10 s budget shrinks
        // by deltaTime, so at 60 fps it lasts about 600 frames.
        do {
            Debug.Log ("Wait for Parse");
            allLoaded = ObjectsParseManager.instance.allLoaded;
            foreach (ObjectGameInfo appInfo in ObjectsParseManager.instance.allGameInfo.Values) {
                allLoaded &= appInfo.initialized;
            }
            timeOut -= Time.deltaTime;
            yield return new WaitForEndOfFrame ();
        } while (!allLoaded && timeOut > 0);

        // check for time Outs
        if (timeOut < 0) {
            userText.text = string.Empty;
            passText.text = string.Empty;
            UIManager.instance.HideUI ("LoaderPopUp");
            CoroutineManager.Instance.AddActions (() => {
                errorMessage.text = "The server is not responding.";
            });
        } else {
            // Credentials are copied to BralalorUser before the fields are cleared, since clearing
            // would lose them.
            BralalorUser.Username = userText.text.ToLower ();
            BralalorUser.Password = passText.text;
            userText.text = string.Empty;
            passText.text = string.Empty;
            UIManager.instance.HideUI ("LoaderPopUp");
            UIManager.instance.ChangeToUI<MainPanel> ("MainPanel");
        }
    }


    void UpdateRememberMe ()
    {
        Debug.Log ("Updating rememberme");
        PlayerPrefs.SetString ("RememberMe", rememberMe.isOn.ToString ());
        PlayerPrefs.SetString ("UserText", userText.text.ToLower ());
        // The password is kept only for remember me, whose next start logs in with it.
        PlayerPrefs.SetString ("PassText", rememberMe.isOn ? passText.text : string.Empty);
    }
}
