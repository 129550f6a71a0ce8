/*
 * A video tab card whose title and detail texts are shown and hidden through Animator triggers,
 * with the detail driven by pointer hover.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Modules.UISystem;

public class VideosTabs : CanvasInterface , IPointerEnterHandler, IPointerExitHandler {

	[SerializeField]
	private Animator animator;
	[SerializeField]
	private Image mainImage;
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text detail;

	public override void Initialize () {

	}
	
	protected void Awake() {
		// Texts start empty, so a tab with no detail set never plays the detail animation.
		title.text = string.Empty;
		detail.text  = string.Empty;
	}

	public void SetTitle(string title){
		this.title.text = title;
	}

	public void SetDetail(string detail){
		this.detail.text = detail;
	}

	public void SetMainImage(Sprite sprite){
		mainImage.sprite = sprite;
	}

	public void ShowTitle(){
		// Resetting the opposite trigger first means a trigger left set by an earlier call cannot
		// fire after this one.
		animator.ResetTrigger("HideTitle");
		animator.SetTrigger("ShowTitle");
	}

	//IPointerEnterHandler
	public void OnPointerEnter(PointerEventData eventData){
		// Hover is ignored while the detail text is empty.
		if (string.IsNullOrEmpty(detail.text)) {
			return;
		}
		animator.ResetTrigger("HideDetail");
		animator.SetTrigger("ShowDetail");
	}

	//IPointerExitHandler
	public void OnPointerExit(PointerEventData eventData){
		if (string.IsNullOrEmpty(detail.text))
		{
			return;
		}
		animator.ResetTrigger("ShowDetail");
		animator.SetTrigger("HideDetail");
	}

	public void HideTitle(){
		animator.ResetTrigger("ShowTitle");
		animator.SetTrigger("HideTitle");
	}

}
