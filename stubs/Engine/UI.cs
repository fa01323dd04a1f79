// Stand-in for Unity's UI (UnityEngine.UI): texts, images, buttons and input fields keep the state
// that the scripts set and read. Not the engine; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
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

	public class Selectable : Behaviour
	{
		public Image image { get { return GetComponent<Image>(); } }
	}

	public class Button : Selectable { }

	public class InputField : Selectable
	{
		public class SubmitEvent
		{
			readonly List<Action<string>> listeners = new List<Action<string>>();
			public void AddListener(Action<string> call) { listeners.Add(call); }
			public void Invoke(string value)
			{
				foreach (Action<string> mCall in listeners.ToArray()) mCall(value);
			}
		}

		public string text = string.Empty;
		[NonSerialized] public SubmitEvent onEndEdit = new SubmitEvent();
	}
}
