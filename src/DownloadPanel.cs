/*
 * Copies the current download from WWWFilesServices into a progress bar, a status text and a
 * percentage every frame, and hides the panel once no download is current.
 */
using UnityEngine.UI;
using Modules.UISystem;
using Modules.WWWServices;

public class DownloadPanel : SubCanvasInterface {

	public Text downloadingDetail;
	public Text downloadValue;
	public Slider downloadBar;

	public override void Initialize(){
		downloadingDetail.text = string.Empty;
		downloadValue.text = string.Empty;
		downloadBar.value = 0f;
	}

	public void Update(){
		float progress = 0f;
		if (WWWFilesServices.instance.currentDownloadInProgress != null) {
			progress = WWWFilesServices.instance.currentDownloadInProgress.progress;
			downloadBar.value = progress;
			downloadingDetail.text = WWWFilesServices.instance.currentDownloadInProgress.status;
			// Progress is read as a 0 to 1 fraction, so 0.4567 shows as "45.67%" with two
			// decimals.
			downloadValue.text = (progress * 100f).ToString ("N2") + "%";
		} else {
			progress = 0f;
			downloadBar.value = progress;
			downloadingDetail.text = "Initialazing...";
			downloadValue.text = string.Empty;
		}

		// Hiding uses the panel's own ui_id, so the panel closes in the same frame that the reset
		// values are written.
		if (WWWFilesServices.instance.currentDownloadInProgress == null) {
			UIManager.instance.HideUI (ui_id);
		} 

	}
}
