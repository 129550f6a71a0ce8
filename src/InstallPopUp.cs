/*
 * Shows an install confirmation that names the app and wires its accept and cancel buttons; each
 * button closes the popup before it runs its optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Modules.UISystem;

public class InstallPopUp : CanvasInterface
{
    #region variables
    public Text titleText;

    public Text TOSText;

    public Button acceptButton;

    public Button cancelButton;
    #endregion

    #region Public methods
    public override void Initialize()
    {

    }

    public void SetValues(string appname, Callback cancelCallback, Callback acceptCallback)
    {
        titleText.text = "You are about to install %APPNAME% \nPlease read the following Terms and Conditions carefully:";
        // The %APPNAME% placeholder is replaced with the app name, so "Viewer" gives "You are
        // about to install Viewer" on the first line.
        titleText.text = titleText.text.Replace("%APPNAME%", appname);

        acceptButton.onClick.RemoveAllListeners();
        acceptButton.onClick.AddListener(() =>
        {
            UIManager.instance.HideUI(ui_id);
            // A null callback is allowed, and the popup still closes.
            if (acceptCallback != null)
            {
                acceptCallback();
            }
        });

        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(() =>
        {
            UIManager.instance.HideUI(ui_id);
            if (cancelCallback != null)
            {
                cancelCallback();
            }
        });
    }
    #endregion

    /// <summary>
    /// Parameterless callback type used by both buttons.
    /// </summary>
    public delegate void Callback();
}
