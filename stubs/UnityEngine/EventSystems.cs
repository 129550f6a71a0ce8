// Stand-in for the Unity engine's UnityEngine.EventSystems: the selected object, event data and
// the handler interfaces that ExecuteEvents calls.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; private set; }

		public GameObject currentSelectedGameObject { get; private set; }

		private void Awake()
		{
			current = this;
		}

		/// <summary>
		/// This only records the object, while Unity also sends OnDeselect to the old selection and
		/// OnSelect to the new one.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			currentSelectedGameObject = selected;
		}
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<ISubmitHandler> submitHandler { get; } = (handler, data) => handler.OnSubmit(data);
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (handler, data) => handler.OnPointerClick((PointerEventData)data);
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (handler, data) => handler.OnPointerEnter((PointerEventData)data);
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (handler, data) => handler.OnPointerExit((PointerEventData)data);

		/// <summary>
		/// Calls the event on every enabled component of the object that handles it.
		/// </summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			bool handled = false;
			foreach (Component component in target.components.ToArray())
			{
				// Only the enabled flag is checked, and a handler's exception reaches the caller,
				// while Unity also skips components on inactive objects and logs handler
				// exceptions instead.
				if (component is T handler && (!(component is Behaviour behaviour) || behaviour.enabled))
				{
					functor(handler, eventData);
					handled = true;
				}
			}
			return handled;
		}
	}
}
