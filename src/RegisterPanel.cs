/*
 * Handles the sign-up form: RegisterUser shows the loader, checks that both passwords match and
 * the email is valid, then calls UserParseManager.Register with the lowercased username. Errors
 * and the success step are queued as one-shot delegates that Update runs on the next frame.
 * Success saves the credentials with remember-me on and returns to the login panel.
 */
using UnityEngine;
using Modules.UISystem;
using UnityEngine.UI;
using Dobro.Text.RegularExpressions;

public class RegisterPanel : CanvasInterface
{
    public delegate void QueuedActions();

    public InputField userText;
    public InputField passText;
    public InputField passVerifyText;
    public InputField emailText;

    private QueuedActions queuedActions;
    public Text errorMessage;

    void Update()
    {
        // Runs every queued action each frame; each action removes itself, so it runs once.
        if (queuedActions != null) {
            queuedActions ();
        }
    }

    public override void Initialize ()
    {
        userText.text = string.Empty;
        passText.text = string.Empty;
        passVerifyText.text = string.Empty;
        emailText.text = string.Empty;
        errorMessage.text = string.Empty;
    }

    public void BackToLogin ()
    {
        UIManager.instance.ChangeToUI<LoginPanel> ("LoginPopUp");
        Hide ();
    }

    public void RegisterUser ()
    {        
        UIManager.instance.ShowUI<LoadingPanel> ("LoaderPopUp", true).SetValues ("Signing up...").StartAbstractLoading ();

        string username = userText.text;
        string pass = passText.text;
        string passVerify = passVerifyText.text;
        string email = emailText.text;

        // Equals is an exact, case-sensitive comparison; on a mismatch the email is not checked
        // and the loader is hidden before returning.
        if (!pass.Equals (passVerify)) {
            // Declared null first so the lambda can capture its own variable and unsubscribe
            // itself.
            QueuedActions textChange = null;
            textChange = () => {
                errorMessage.text = "Passwords wont match";
                queuedActions -= textChange;
            };
            queuedActions += textChange;

            UIManager.instance.HideUI ("LoaderPopUp");
            return;
        }

        if (!EmailValidation.IsEmail (email)) {
            QueuedActions textChange = null;
            textChange = () => {
                errorMessage.text = "Please insert a valid email in the form email@example.com";
                queuedActions -= textChange;
            };
            queuedActions += textChange;

            UIManager.instance.HideUI ("LoaderPopUp");
            return;
        }

        // Only reached when both checks pass; the loader stays up until SignUpSuccess or
        // SignUpFail hides it.
        UserParseManager.Instance.Register (username.ToLower (), pass, email, SignUpSuccess, SignUpFail);
    }

    public void SignUpSuccess ()
    {
        UIManager.instance.HideUI("LoaderPopUp");
        QueuedActions textChange = null;
        textChange = () => {
            // These are the keys LoginPanel.Initialize reads for its automatic login.
            PlayerPrefs.SetString ("RememberMe", bool.TrueString);
            PlayerPrefs.SetString ("UserText", userText.text.ToLower ());
            PlayerPrefs.SetString ("PassText", passText.text);
            queuedActions -= textChange;
            Hide ();
            UIManager.instance.ChangeToUI<LoginPanel> ("LoginPopUp");
        };
        queuedActions += textChange;
    }

    public void SignUpFail (string message)
    {
        UIManager.instance.HideUI ("LoaderPopUp");
        QueuedActions textChange = null;
        textChange = () => {
            errorMessage.text = message;
            queuedActions -= textChange;
        };
        queuedActions += textChange;
    }

}
