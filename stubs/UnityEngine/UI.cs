// Stand-in for Unity's UI (canvas, texts, images, buttons, toggles) and its event system's raycast; state only, nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public float scaleFactor = 1f;
	}

	public static class RectTransformUtility
	{
		/// <summary>The camera's screen point; without a camera the world point's x and y, as in Unity.</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam ? cam.WorldToScreenPoint(worldPoint) : worldPoint;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		Sprite _overrideSprite;
		/// <summary>Reads the sprite while no override is set, as in Unity.</summary>
		public Sprite overrideSprite { get => _overrideSprite ? _overrideSprite : sprite; set => _overrideSprite = value; }
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	/// <summary>The host clicks a button by invoking its onClick.</summary>
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		/// <summary>An active, enabled toggle is in its group.</summary>
		public ToggleGroup group;
		bool on;

		/// <summary>
		/// Unity's rule: turning on turns the group's other toggles off first; in a group that may not be all off,
		/// the last toggle on stays on. Then onValueChanged is raised.
		/// </summary>
		public bool isOn
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				if (group && isActiveAndEnabled && (on || !group.allowSwitchOff && !group.AnyTogglesOn()))
				{
					on = true;
					foreach (Toggle t in group.toggles.ToArray()) if (t != this) t.isOn = false;
				}
				onValueChanged.Invoke(on);
			}
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		public bool allowSwitchOff;
		/// <summary>The toggles registered with it: the active, enabled ones whose group it is.</summary>
		internal IEnumerable<Toggle> toggles => World.Active<Toggle>().Where(t => t.group == this && t.isActiveAndEnabled);
		public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current => World.Active<EventSystem>().FirstOrDefault(e => e.enabled);

		/// <summary>
		/// Plain raycast: every active, enabled Graphic whose RectTransform holds the position, in creation order.
		/// A RectTransform's world position and lossy scale are taken as screen pixels, as on an overlay canvas.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (Graphic g in World.Active<Graphic>())
			{
				if (!g.enabled || !(g.transform is RectTransform rt)) continue;
				Rect r = rt.rect; Vector3 p = rt.position, s = rt.lossyScale;
				if (new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y).Contains(eventData.position))
					raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
			}
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}
}
