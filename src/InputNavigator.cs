/*
 * Adds keyboard navigation to a form: Tab moves selection to the Selectable below the current one,
 * and Return submits enterButton.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputNavigator : MonoBehaviour
{

    public Button enterButton;

    EventSystem system;

    void Start ()
    {
        system = EventSystem.current;
    }

    void Update ()
    {
        if (Input.GetKeyDown (KeyCode.Tab)) {
            // Stops when nothing is selected or the selection has no Selectable; a null neighbour
            // below also leaves the selection as it is.
            if (system.currentSelectedGameObject == null || system.currentSelectedGameObject.GetComponent<Selectable> () == null)
                return;
            Selectable next = system.currentSelectedGameObject.GetComponent<Selectable> ().FindSelectableOnDown ();
            if (next != null) {

                InputField inputfield = next.GetComponent<InputField> ();
                if (inputfield != null)
                    inputfield.OnPointerClick (new PointerEventData (system));  //if it's an input field, also set the text caret

                system.SetSelectedGameObject (next.gameObject, new BaseEventData (system));
            }
        } else if (Input.GetKeyDown (KeyCode.Return)) {
            ExecuteEvents.Execute (enterButton.gameObject, new PointerEventData (EventSystem.current), ExecuteEvents.submitHandler);
        }
    }
}
