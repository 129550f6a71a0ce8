using UnityEngine;

namespace Modules.UISystem
{
	/// <summary>
	/// The backdrop drawn behind a screen, and the ui_id of the screen that asked for it.
	/// </summary>
	public struct BackOut
	{
		public RectTransform rectTransform;
		public string backRequesterID;
	}
}
