using UnityEngine;
using Modules.UISystem;
using UnityEngine.UI;

public class RetrievePasswordPanel : CanvasInterface
{
    public delegate void QuequedActions();

    public InputField emailField;

    private QuequedActions quequedActions;
    public Text errorMessage;
	
    void Start ()
    {
	
    }
	
    void Update ()
    {
        if (quequedActions != null) {
            quequedActions ();
        }
    }

    public override void Initialize ()
    {
        emailField.text = string.Empty;
    }

    public void BackToLogin ()
    {
        UIManager.instance.ChangeToUI<LoginPanel> ("LoginPopUp");
        Hide ();
    }

    public void RetrievePassword ()
    {
        UserParseManager.Instance.ForgotPassword (emailField.text, RetrievePasswordSuccessful, RetrievePasswordFail);
    }

    public void RetrievePasswordSuccessful ()
    {
        UIManager.instance.ChangeToUI<LoginPanel> ("LoginPopUp");
        Hide ();
    }

    public void RetrievePasswordFail (string message)
    {
        QuequedActions textChange = null;
        textChange = () => {
            errorMessage.text = message;
            quequedActions -= textChange;

        };
        quequedActions += textChange;
    }
}
