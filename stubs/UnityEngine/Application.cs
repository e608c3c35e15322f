// Stand-in for Unity's Application, Screen, Debug and Resources: an Android player build (no editor, not a
// development build unless GAME_DEBUG_BUILD=1); OpenURL is recorded in EngineHost.openedUrls; Debug.Log, LogWarning,
// LogError and exceptions from messages and coroutines are logged to stderr and to
// Application.logMessageReceivedThreaded, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceivedThreaded;
		internal static void log(string message, string stackTrace, LogType type) {
			Console.Error.WriteLine(type == LogType.Exception ? type + ": " + message + "\n" + stackTrace : message);
			logMessageReceivedThreaded?.Invoke(message, stackTrace, type);
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		// The package name; Unity's comes from the build settings, here the host sets it.
		public static string identifier { get; set; } = "";
		public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
		public static void LoadLevel(string name) { Scenes.request(name, false); }
		public static void LoadLevel(int index) { Scenes.request(Scenes.nameOf(index), false); }
		public static void OpenURL(string url) { lock (EngineHost.openedUrls) EngineHost.openedUrls.Add(url); }
	}

	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("GAME_DEBUG_BUILD") == "1"; } }
		public static void Log(object message) { Application.log(message + "", Environment.StackTrace, LogType.Log); }
		public static void LogWarning(object message) { Application.log(message + "", Environment.StackTrace, LogType.Warning); }
		public static void LogError(object message) { Application.log(message + "", Environment.StackTrace, LogType.Error); }
		public static void LogException(Exception e) { Application.log(e.GetType().FullName + ": " + e.Message, e.StackTrace ?? "", LogType.Exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();
		public static Object Load(string path) { Object o; return registry.TryGetValue(path, out o) && o ? o : null; }
		// A prefab asked for by one of its component types answers that component, as in Unity.
		public static T Load<T>(string path) where T : Object {
			var o = Load(path);
			if (o is T t) return t;
			return o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? (T) (Object) go.GetComponent(typeof(T)) : null;
		}
	}
}
