// Stand-in for the Unity engine's platform services: the player's folders, a 1920x1080 display,
// the frame clock, keys typed into the host, the log, PlayerPrefs kept in a file, and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// The player's data folder, laid out as a Unity player's: Launcher_Data beside the program.
		/// </summary>
		public static string dataPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Launcher_Data"); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		/// <summary>
		/// A stand-in browser: it prints the address it was asked to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("[browser] open " + url);
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static Resolution currentResolution
		{
			get { return new Resolution { width = 1920, height = 1080 }; }
		}

		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode
	{
		None = 0,
		Tab = 9,
		Return = 13
	}

	public static class Input
	{
		private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		internal static void Press(KeyCode key)
		{
			lock (pressed)
			{
				pressed.Add(key);
			}
		}

		internal static void BeginFrame()
		{
			lock (pressed)
			{
				down.UnionWith(pressed);
				pressed.Clear();
			}
		}

		internal static void EndFrame()
		{
			down.Clear();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine("[log] " + message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("[warning] " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("[error] " + message);
		}
	}

	/// <summary>
	/// Kept in a file in the user's data folder, written at every change, so a value set in one run
	/// is there in the next.
	/// </summary>
	public static class PlayerPrefs
	{
		private static string FilePath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "Launcher", "prefs.json"); }
		}

		private static Dictionary<string, string> Load()
		{
			lock (typeof(PlayerPrefs))
			{
				return File.Exists(FilePath)
					? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
					: new Dictionary<string, string>();
			}
		}

		private static void Set(string key, string value)
		{
			lock (typeof(PlayerPrefs))
			{
				Dictionary<string, string> prefs = Load();
				prefs[key] = value;
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
			}
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			return Load().TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static int GetInt(string key)
		{
			return Load().TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : 0;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value.ToString());
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Loads an image from the player's Resources folder as a Sprite; null when it is missing.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
			string file = Directory.Exists(folder)
				? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
				: null;
			if (file == null || typeof(T) != typeof(Sprite))
			{
				return null;
			}
			Texture2D texture = Texture2D.FromImage(File.ReadAllBytes(file));
			Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			sprite.name = Path.GetFileName(path);
			return sprite as T;
		}
	}

	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Sized from a PNG header; anything else gives Unity's 8x8 placeholder size.
		/// </summary>
		internal static Texture2D FromImage(byte[] data)
		{
			bool png = data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
			if (!png)
			{
				return new Texture2D(8, 8);
			}
			return new Texture2D(BigEndian(data, 16), BigEndian(data, 20));
		}

		private static int BigEndian(byte[] data, int offset)
		{
			return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture };
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}
	}

	/// <summary>
	/// No animation is played: the triggers are kept as state.
	/// </summary>
	public class Animator : Behaviour
	{
		private readonly HashSet<string> triggers = new HashSet<string>();

		public void SetTrigger(string name)
		{
			triggers.Add(name);
		}

		public void ResetTrigger(string name)
		{
			triggers.Remove(name);
		}

		public bool GetBool(string name)
		{
			return triggers.Contains(name);
		}
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}
}
