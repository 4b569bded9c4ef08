// Stand-in for the engine's UI, events and event system (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems), with only the members that the game's scripts call. Nothing is drawn:
// the host taps a button by invoking its onClick, and decides where a touch lands.
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);

		public void Invoke() {
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}
}

namespace UnityEngine.UI {
	public class Button : Behaviour {
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}

	public class Text : Behaviour {
		public string text = "";
		public int fontSize = 14;

		// Nothing is drawn, so there is no alpha to fade.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
	}

	public class Image : Behaviour {
		public float fillAmount = 1f;
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : Behaviour {
		public static EventSystem current { get; private set; }

		public EventSystem() => current = this;

		// The host decides where a touch lands: never on a UI object.
		public bool IsPointerOverGameObject(int pointerId) => false;
	}
}
