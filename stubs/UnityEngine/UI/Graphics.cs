// Part of the Unity engine stand-in: UI graphics (Text, Image, RawImage) hold what they would show; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentInParent<Canvas>();
		/// <summary>
		/// Both cross-fades set color at once, and the duration and timing arguments go unused;
		/// Unity fades the renderer's color over the duration and leaves the color field as it was.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
		public virtual void SetAllDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Font : Object { }

	public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
	public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize = 10;
		public int resizeTextMaxSize = 40;
		public float lineSpacing = 1f;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;
		/// <summary>
		/// Both sizes are rough estimates, while Unity measures the text with its font. Width is
		/// half the font size per character. Height is the font size per line, so "a\nb" at size 14
		/// gives 28.
		/// </summary>
		public float preferredWidth => text.Length * fontSize * 0.5f;
		public float preferredHeight => fontSize * (1 + text.Split('\n').Length - 1);
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
		public Sprite sprite;
		public Sprite overrideSprite;
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1f;
		public bool fillClockwise = true;
		public int fillOrigin;
		public bool preserveAspect;
		public Texture mainTexture => sprite?.texture;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
		public Texture mainTexture => texture;
	}
}

namespace UnityEngine
{
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	public class Material : Object
	{
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; name = source.name; }
		public Material(Shader shader) { this.shader = shader; }
		internal Material() { }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		readonly System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();
		public void SetColor(string name, Color value) => values[name] = value;
		public Color GetColor(string name) => values.TryGetValue(name, out object v) ? (Color)v : Color.white;
		public void SetTextureOffset(string name, Vector2 value) => values[name + "_ST"] = value;
		public Vector2 GetTextureOffset(string name) => values.TryGetValue(name + "_ST", out object v) ? (Vector2)v : Vector2.zero;
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public Vector2 mainTextureScale { get => values.TryGetValue("_MainTex_Scale", out object v) ? (Vector2)v : Vector2.one; set => values["_MainTex_Scale"] = value; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader with the asked name, where Unity gives null for a name it has
		/// no shader for.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}
}
