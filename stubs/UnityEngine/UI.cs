// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events): the members that src/ and host/ call.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Unity lists the listeners set in the scene file as persistent; here the host wires the scene in code, so every
	// listener is listed (a lambda's target is no Object).
	public abstract class UnityEventBase
	{
		protected List<Delegate> listeners = new List<Delegate>();

		public void RemoveAllListeners() { listeners.Clear(); }
		public int GetPersistentEventCount() { return listeners.Count; }
		public Object GetPersistentTarget(int index) { return listeners[index].Target as Object; }
		public string GetPersistentMethodName(int index) { return listeners[index].Method.Name; }
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public bool preserveAspect;
	}

	public class Text : Graphic
	{
		string text_value = "";

		public string text
		{
			get { return text_value; }
			set { text_value = value ?? ""; }
		}
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;

		public Image image { get { return GetComponent<Image>(); } }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool is_on;

		public bool isOn
		{
			get { return is_on; }
			set
			{
				if (is_on == value) return;
				is_on = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent();
		float slider_value;

		public float value
		{
			get { return slider_value; }
			set
			{
				if (slider_value == value) return;
				slider_value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class CanvasScaler : MonoBehaviour
	{
		public float scaleFactor = 1f;
	}
}

namespace UnityEngine.SceneManagement
{
	// MenuSceneAmbient imports this namespace and uses nothing of it; Unity's SceneManager lives here.
	public static class SceneManager { }
}
