using UnityEngine;
using Modules.UISystem;
using UnityEngine.UI;
using Dobro.Text.RegularExpressions;

public class RegisterPanel : CanvasInterface
{
    public delegate void QuequedActions();

    public InputField userText;
    public InputField passText;
    public InputField passVerifyText;
    public InputField emailText;

    private QuequedActions quequedActions;
    public Text errorMessage;

    void Update()
    {
        if (quequedActions != null) {
            quequedActions ();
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

        if (!pass.Equals (passVerify)) {
            QuequedActions textChange = null;
            textChange = () => {
                errorMessage.text = "Passwords wont match";
                quequedActions -= textChange;
            };
            quequedActions += textChange;

            UIManager.instance.HideUI ("LoaderPopUp");
            return;
        }

        if (!EmailValidation.IsEmail (email)) {
            QuequedActions textChange = null;
            textChange = () => {
                errorMessage.text = "Please insert a valid email in the form email@example.com";
                quequedActions -= textChange;
            };
            quequedActions += textChange;

            UIManager.instance.HideUI ("LoaderPopUp");
            return;
        }

        UserParseManager.Instance.Register (username.ToLower (), pass, email, SignUpSuccess, SignUpFail);
    }

    public void SignUpSuccess ()
    {
        UIManager.instance.HideUI("LoaderPopUp");
        QuequedActions textChange = null;
        textChange = () => {
            PlayerPrefs.SetString ("RememberMe", bool.TrueString);
            PlayerPrefs.SetString ("UserText", userText.text.ToLower ());
            PlayerPrefs.SetString ("PassText", passText.text);
            quequedActions -= textChange;
            Hide ();
            UIManager.instance.ChangeToUI<LoginPanel> ("LoginPopUp");
        };
        quequedActions += textChange;
    }

    public void SignUpFail (string message)
    {
        UIManager.instance.HideUI ("LoaderPopUp");
        QuequedActions textChange = null;
        textChange = () => {
            errorMessage.text = message;
            quequedActions -= textChange;
        };
        quequedActions += textChange;
    }

}
