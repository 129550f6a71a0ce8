/*
 * Fills a reusable popup with a title, a message and one or two buttons, replacing any click
 * actions left over from an earlier showing.
 */
using Modules.UISystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GenericPopUp : CanvasInterface {

	public Text title;
	public Text advice;
	public Button button1;
	public Text button1Text;

	public Button button2;
	public Text button2Text;

	public override void Initialize () {

	}

	public void SetValues(string title, string advice, string button1Name, UnityAction button1Action){
		this.title.text = title;
		this.advice.text = advice;
		this.button1Text.text = button1Name;
		// Clearing first stops actions from a previous showing from firing again; listeners set in
		// the Inspector are not removed by this call.
		button1.onClick.RemoveAllListeners ();
		button1.onClick.AddListener(button1Action);
		// The one-button form hides the second button, and the two-button form turns it back on.
		button2.gameObject.SetActive (false);
	}

	public void SetValues(string title, string advice, string button1Name, UnityAction button1Action, string button2Name, UnityAction button2Action){
		this.title.text = title;
		this.advice.text = advice;
		this.button1Text.text = button1Name;
		button1.onClick.RemoveAllListeners();
		button1.onClick.AddListener (button1Action);
		this.button2Text.text = button2Name;
		button2.gameObject.SetActive (true);
		button2.onClick.RemoveAllListeners ();
		button2.onClick.AddListener (button2Action);

	}
}
