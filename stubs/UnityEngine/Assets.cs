// Part of the Unity engine stand-in: assets. TextAsset holds a file's text; art (textures, sprites, sounds, materials) has no file here and is a blank placeholder that keeps its name and values.
using System;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; internal set; } = "";
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
		public override string ToString() => text;
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Invoke(so, "Awake", null, out _);
			Messages.Invoke(so, "OnEnable", null, out _);
			return so;
		}
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		public static Texture2D whiteTexture => new Texture2D(4, 4);
		public static Texture2D blackTexture => new Texture2D(4, 4);
		public void Apply() { }
		/// <summary>
		/// Always Color.clear, and SetPixel stores nothing, unlike Unity, which keeps pixels.
		/// </summary>
		public Color GetPixel(int x, int y) => Color.clear;
		public void SetPixel(int x, int y, Color color) { }
		/// <summary>
		/// True for any non-empty data without decoding; Unity decodes PNG or JPG and resizes.
		/// </summary>
		public bool LoadImage(byte[] data) => data != null && data.Length > 0;
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
		public Rect rect { get; internal set; }
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f));
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name };
		/// <summary>
		/// Ignores pivot and pixelsPerUnit; bounds always take 100 per unit.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
	}
}
