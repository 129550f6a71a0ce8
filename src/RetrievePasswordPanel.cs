/*
 * Password-reset form: RetrievePassword sends the email to UserParseManager.ForgotPassword.
 * Success returns straight to the login panel, while a failure message is queued and shown on the
 * next Update.
 */
using UnityEngine;
using Modules.UISystem;
using UnityEngine.UI;

public class RetrievePasswordPanel : CanvasInterface
{
    public delegate void QueuedActions();

    public InputField emailField;

    private QueuedActions queuedActions;
    public Text errorMessage;
	
    void Start ()
    {
	
    }
	
    void Update ()
    {
        if (queuedActions != null) {
            queuedActions ();
        }
    }

    /// <summary>
    /// Only the email is cleared; an earlier error message remains on screen.
    /// </summary>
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

    /// <summary>
    /// The action removes itself after setting the text, so each failure message is applied once.
    /// </summary>
    public void RetrievePasswordFail (string message)
    {
        QueuedActions textChange = null;
        textChange = () => {
            errorMessage.text = message;
            queuedActions -= textChange;

        };
        queuedActions += textChange;
    }
}
