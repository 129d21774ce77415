// Stand-in for the Unity engine: Resources.Load reads files under Resources.Root.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExt = { ".txt", ".sql", ".csv", ".json", ".bytes" };
		static readonly string[] imageExt = { ".png", ".jpg" };

		public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		// text as TextAsset, a picture as a blank Sprite/Texture2D of its size; null when absent
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance)
		{
			var full = Path.Combine(Root, path);
			var dir = Path.GetDirectoryName(full);
			var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault() : null;
			if (file == null) return null;
			var ext = Path.GetExtension(file).ToLowerInvariant();
			Object o = null;
			if (textExt.Contains(ext)) o = new TextAsset(File.ReadAllBytes(file));
			else if (imageExt.Contains(ext))
			{
				var head = new byte[64 * 1024];
				using (var s = File.OpenRead(file)) Array.Resize(ref head, s.Read(head, 0, head.Length));
				var (w, h) = Texture2D.ImageSize(head) ?? (1, 1);
				var tex = new Texture2D(w, h) { name = Path.GetFileName(full) };
				o = systemTypeInstance == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f)) : tex;
			}
			if (o == null || !systemTypeInstance.IsInstanceOfType(o)) return null;
			o.name = Path.GetFileName(full);
			return o;
		}

		/// <summary>Components of the scene's objects, inactive ones too.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindAll<T>(true);
	}
}
