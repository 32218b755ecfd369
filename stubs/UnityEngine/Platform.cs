// Stand-in for the engine's platform services (Application, Screen, Time, Input, Resources,
// Debug, audio, the touch keyboard and the Android bridge). The host feeds the clock, the screen
// size and the input; nothing is played or shown by the device.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { LinuxPlayer, IPhonePlayer }

	public static class Application
	{
		public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
		public static string dataPath = AppContext.BaseDirectory;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		/// <summary>Set by the host: builds the scene with the given index.</summary>
		public static Action<int> levelLoader;

		public static void LoadLevel(int index)
		{
			if (levelLoader != null)
				levelLoader(index);
		}

		/// <summary>There is no browser here: the page is not opened.</summary>
		public static void OpenURL(string url) {}
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
	}

	public static class Time
	{
		public static float time, deltaTime;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		internal static bool mouseHeld, mouseDown;
		internal static float scroll;
		internal static Touch[] touches = new Touch[0];

		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scroll : 0f; }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public class TouchScreenKeyboard
	{
		/// <summary>The keyboard on screen, which the host's typed text completes.</summary>
		internal static TouchScreenKeyboard visible;
		public string text;
		public bool done, wasCanceled;

		public static TouchScreenKeyboard Open(string text)
		{
			visible = new TouchScreenKeyboard();
			visible.text = text;
			return visible;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
	}

	public static class Resources
	{
		/// <summary>The folder Resources/ beside the program.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			return Load(path, typeof(TextAsset));
		}

		/// <summary>A TextAsset from path.bytes, a Texture2D from path.png; null when missing.</summary>
		public static Object Load(string path, Type type)
		{
			string file = Path.Combine(root, path);
			if (type == typeof(Texture2D)) {
				if (!File.Exists(file + ".png"))
					return null;
				byte[] png = File.ReadAllBytes(file + ".png");
				Texture2D t = new Texture2D();
				t.name = Path.GetFileName(path);
				// width and height stand big-endian in the IHDR chunk, at bytes 16 and 20
				t.width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
				t.height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
				return t;
			}
			if (type == typeof(Material)) {
				Texture2D t = (Texture2D)Load(path, typeof(Texture2D));
				if (t == null)
					return null;
				Material m = new Material();
				m.name = t.name;
				m.mainTexture = t;
				return m;
			}
			if (!File.Exists(file + ".bytes"))
				return null;
			TextAsset ta = new TextAsset();
			ta.name = Path.GetFileName(path);
			ta.bytes = File.ReadAllBytes(file + ".bytes");
			return ta;
		}

		public static void UnloadAsset(Object asset) {}
	}

	public class AudioClip : Object {}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public void Play() {}
		public void Stop() {}
		public void PlayOneShot(AudioClip clip, float volumeScale) {}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>The device's Java bridge: no Java runs here, so every answer is the default: 0 for
	/// a number, and for a Java object a bridge object whose own answers are defaults.</summary>
	public class AndroidJavaObject
	{
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(); }

		static T Answer<T>()
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) {}
	}
}

namespace UnityEngine.SceneManagement {}
