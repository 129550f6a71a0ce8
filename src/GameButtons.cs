/*
 * Binds a launch button to one ObjectGameInfo: SetObjectGameInfo hooks the info's update and
 * install callbacks, which toggle the update badge from NeedUpdate and enable the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameButtons : MonoBehaviour
{
	public Button button;
	public RectTransform updateNotification;
	private ObjectGameInfo gameInfo;
	public void SetObjectGameInfo (ObjectGameInfo ogi)
	{
		gameInfo = ogi;
		gameInfo.OnUpdateChanged = this.SetUpdateMode;
		gameInfo.OnInstallationComplete = this.GameReadyToPlay;
	}

	public void SetUpdateMode(bool state)
	{
		updateNotification.gameObject.SetActive(gameInfo.NeedUpdate);
	}

	public void GameReadyToPlay()
	{
		this.button.interactable = true;
	}
}
