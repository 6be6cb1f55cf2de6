// Stand-in for the Unity engine (not Unity): UnityEngine.UI and TMPro widgets.
// They keep the values set on them (text, colour, sprite, scroll velocity); nothing is drawn or laid out.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : Behaviour
	{
		[SerializeField] internal Color m_Color = Color.white;
		[SerializeField] internal Material m_Material;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] internal string m_Text = "";

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] internal Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}

	public class Selectable : Behaviour { }

	// A click is the host's press of the button's handler.
	public class Button : Selectable { }

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : Behaviour
	{
		[SerializeField] internal RectTransform m_Content;
		[SerializeField] internal Vector2 m_Velocity;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
	}
}

namespace TMPro
{
	using UnityEngine;
	using UnityEngine.UI;

	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] internal string m_text = "";

		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
		public void SetText(string sourceText) { text = sourceText; }
	}

	public class TextMeshProUGUI : TMP_Text { }
}
