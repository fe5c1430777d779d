// Stand-in for Unity UI controls (UnityEngine.UI): Selectable, Button with its click event, ScrollRect and CanvasScaler.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;

		// The Image on the same GameObject, as Unity's default target graphic.
		public Image image { get { return GetComponent<Image>(); } }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		// Runtime listeners are not copied by Instantiate, as in Unity.
		private readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } }
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public float verticalNormalizedPosition;
	}

	public class CanvasScaler : MonoBehaviour
	{
	}
}
