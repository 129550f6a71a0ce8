/*
 * A loading overlay with two radial fill images. Update spins the outer image while in abstract
 * mode and hides the panel once both images are nearly full. Showing and hiding fade and scale the
 * panel together, with iTween calling Fade by name. When hiding completes, both fills and the spin
 * flag are reset, so the next showing starts empty.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Modules.UISystem;

public class LoadingPanel : CanvasInterface {

	public Text titleText;
	public Image innerLoader;
	public Image outerLoader;
	private CanvasGroup canvGroup;
	private bool abstractLoading = false;

	public override void Initialize () {

	}

	private void Awake(){
		canvGroup = GetComponent<CanvasGroup>();
	}

	private void Update(){
		if (abstractLoading) {			
			// MoveTowards lowers the z angle by at most 360 degrees per second, which at 60 frames
			// per second is about 6 degrees a frame.
			outerLoader.transform.rotation = Quaternion.Euler(Vector3.MoveTowards(outerLoader.transform.rotation.eulerAngles,outerLoader.transform.rotation.eulerAngles - Vector3.forward * 360f,Time.deltaTime * 360f));
		}
        // Both fills must pass 0.98, so StartAbstractLoading, which leaves the inner fill at 0,
        // never triggers this by itself.
        if (outerLoader.fillAmount > 0.98f  && innerLoader.fillAmount > 0.98f) {
            UIManager.instance.HideUI(ui_id);
        }
	}

	public LoadingPanel SetValues(string title){
		titleText.text = title;
		return this;
	}

	public override ITweenAnimation ShowAnimation () {
		Hashtable parameters = new Hashtable ();
		parameters ["from"] = 0f;
		parameters ["to"] = 1f;
		parameters ["time"] = .2f;
		parameters ["easetype"] = iTween.EaseType.easeOutBack;
		// iTween calls Fade by this name with each value, so renaming Fade stops the animation.
		parameters ["onupdate"] = "Fade";
		return new ITweenAnimation (iTween.ValueTo, parameters);
	}

	public void Fade(float alpha){
		canvGroup.alpha = alpha;
		// Scale follows alpha, so with easeOutBack the panel briefly grows past full size while
		// appearing.
		transform.localScale = new Vector3(alpha,alpha,alpha);
	}

	public override ITweenAnimation HideAnimation () {
		Hashtable parameters = new Hashtable ();
		parameters ["from"] = 1f;
		parameters ["to"] = 0f;
		parameters ["time"] = .2f;
		parameters ["onupdate"] = "Fade";
		return new ITweenAnimation (iTween.ValueTo, parameters);
	}

	public override void OnHideAnimationComplete () {
		UpdateInnerLoader(0);
		UpdateOuterLoader(0);
		this.abstractLoading = false;
		Fade (0f);
	}

	public void StartAbstractLoading(){
		UpdateInnerLoader(0);
		UpdateOuterLoader(.25f);
		this.abstractLoading = true;
	}

	public void UpdateInnerLoader(float amount){
		innerLoader.fillAmount = amount;
	}
	public void UpdateOuterLoader(float amount){
		outerLoader.fillAmount = amount;
	}
}
