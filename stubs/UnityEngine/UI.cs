// Stand-in for the Unity engine's UnityEngine.UI: the widgets the launcher's panels are made of.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public struct ColorBlock
	{
		public Color normalColor;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { normalColor = Color.white };

		/// <summary>
		/// The next active selectable after this one among the widgets of its panel (its parent).
		/// </summary>
		public Selectable FindSelectableOnDown()
		{
			// Picks by tree order within the parent; Unity's automatic navigation picks by screen
			// position below the widget.
			Transform panel = transform.parent ?? transform;
			List<Selectable> all = panel.gameObject.GetComponentsInTree<Selectable>()
				.Where(s => s == this || (s.gameObject.activeInHierarchy && s.interactable)).ToList();
			int index = all.IndexOf(this);
			return index + 1 < all.Count ? all[index + 1] : null;
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			Press();
		}

		public void OnSubmit(BaseEventData eventData)
		{
			Press();
		}

		private void Press()
		{
			if (interactable && gameObject.activeInHierarchy)
			{
				onClick.Invoke();
			}
		}
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		public string text = string.Empty;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			}
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public bool isOn;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (interactable && gameObject.activeInHierarchy)
			{
				isOn = !isOn;
			}
		}
	}

	public class Slider : Selectable
	{
		public float value;
	}

	/// <summary>
	/// Empty here, so children are not arranged; Unity's places them in a grid.
	/// </summary>
	public class GridLayoutGroup : MonoBehaviour
	{
	}
}
