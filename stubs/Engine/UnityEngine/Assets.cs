// Stand-in for the Unity engine: assets (TextAsset, textures, sprites, material, audio, animation), no renderer.
using System;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(byte[] bytes) { this.bytes = bytes; }
		public string text => Encoding.UTF8.GetString(bytes);
		public byte[] bytes { get; }
	}

	public enum TextureFormat { RGBA32 = 4 }
	public enum RenderTextureFormat { ARGB32 = 0 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format { get; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; format = textureFormat; }

		Color[] Px => pixels ??= new Color[width * height];
		public Color[] GetPixels() => (Color[])Px.Clone();
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, Px, (y + j) * width + x, blockWidth);
		}
		// nothing is drawn, so the screen reads as blank pixels
		public void ReadPixels(Rect source, int destX, int destY) { }
		/// <summary>
		/// Unity's Apply uploads pixel changes to the GPU; here it does nothing, since pixels live
		/// only in the array.
		/// </summary>
		public void Apply() { }

		// the size comes from a PNG or JPEG header, nothing is decoded
		internal bool Load(byte[] data)
		{
			var size = ImageSize(data);
			if (size == null) return false;
			(width, height) = size.Value;
			pixels = null;
			return true;
		}

		internal static (int w, int h)? ImageSize(byte[] d)
		{
			if (d == null || d.Length < 24) return null;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
				return ((d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19], (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23]);
			if (d[0] != 0xFF || d[1] != 0xD8) return null;
			// JPEG: walk the segments to the frame header
			for (int i = 2; i + 9 < d.Length;)
			{
				if (d[i] != 0xFF) { i++; continue; }
				int m = d[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					return ((d[i + 7] << 8) | d[i + 8], (d[i + 5] << 8) | d[i + 6]);
				i += m == 0xFF ? 1 : m == 0x01 || (m >= 0xD0 && m <= 0xD8) ? 2 : 2 + ((d[i + 2] << 8) | d[i + 3]);
			}
			return null;
		}
	}

	public static class ImageConversion
	{
		public static bool LoadImage(this Texture2D tex, byte[] data) => tex.Load(data);
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		// a rect outside the texture throws, as in Unity
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
				throw new ArgumentException($"Could not create sprite ({rect.x}, {rect.y}, {rect.width}, {rect.height}) from a texture ({texture.width}, {texture.height}).");
			return new Sprite { texture = texture, name = texture.name };
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public static RenderTexture active { get; set; }
		/// <summary>
		/// Each call makes a new texture, unlike Unity, which reuses pooled ones; ReleaseTemporary
		/// does nothing.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer);
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshotIntoRenderTexture(RenderTexture renderTexture) { }
	}

	public class Material : Object
	{
		public void SetVector(string name, Vector4 value) { }
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true once set, unlike Unity, where it turns false when the clip ends or
		/// Stop is called.
		/// </summary>
		public void Play() => isPlaying = true;
	}

	public class Animation : Behaviour
	{
		/// <summary>
		/// Always true in this stub, while Unity returns false when no clip of that name can be
		/// played.
		/// </summary>
		public bool Play(string animation) => true;
	}

	public class AnimationCurve
	{
		float t0, v0, t1, v1;
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };
		// flat tangents at both keys: a smooth step
		public float Evaluate(float time)
		{
			float t = Mathf.Clamp01(t1 == t0 ? 1 : (time - t0) / (t1 - t0));
			return v0 + (v1 - v0) * t * t * (3 - 2 * t);
		}
	}

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite { get; set; }
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}

	/// <summary>Public fields of plain classes, as Unity's JsonUtility.</summary>
	public static class JsonUtility
	{
		static readonly System.Text.Json.JsonSerializerOptions opts = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };
		public static T FromJson<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, opts);
	}
}
