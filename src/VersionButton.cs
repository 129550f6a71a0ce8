/*
 * Shows version info on hover: Start fills the %ver% and %hash% placeholders in the first Text
 * found under the group, and pointer enter and exit fade the group's alpha to 1 or 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VersionButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public CanvasGroup informationGroup;
	public VersionData versionData;

    private float currentAlpha;
	void Start ()
	{
        informationGroup.GetComponentInChildren<Text>().text = informationGroup.GetComponentInChildren<Text>().text.Replace("%ver%", versionData.versionNumber).Replace("%hash%", versionData.commitHash);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
        // Stopping the running tween first lets the fade start from currentAlpha, so leaving at
        // 0.6 fades from 0.6 to 0 over 0.5 s.
        iTween.Stop (this.gameObject);
        iTween.ValueTo (this.gameObject, iTween.Hash (
            "from", currentAlpha, "to", 1, "time", 0.5f, "onupdatetarget", this.gameObject, "onupdate", 
            "SetInfoVisibility", "easetype", iTween.EaseType.easeOutQuad));
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
        iTween.Stop (this.gameObject);
        iTween.ValueTo (this.gameObject, iTween.Hash (
            "from", currentAlpha, "to", 0, "time", 0.5f, "onupdatetarget", this.gameObject, "onupdate", 
            "SetInfoVisibility", "easetype", iTween.EaseType.easeOutQuad));
	}

    public void SetInfoVisibility (float alpha)
    {
        // This is iTween's onupdate callback; currentAlpha starts at 0.
        currentAlpha = alpha;
        informationGroup.alpha = alpha;
    }
}
