// Stand-in for Unity's Input: keys and acceleration, fed by the host (EngineHost.keyDown/keyUp/acceleration).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Escape = 27, Space = 32, BackQuote = 96, A = 97, S = 115,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304, JoystickButton0 = 330
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static readonly List<KeyValuePair<KeyCode, bool>> pending = new List<KeyValuePair<KeyCode, bool>>();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static Vector3 acceleration { get { return EngineHost.acceleration; } }

		// At the start of a frame: the key events since the last frame become this frame's.
		internal static void beginFrame() {
			down.Clear(); up.Clear();
			lock (pending) {
				foreach (var e in pending) {
					if (e.Value) { if (held.Add(e.Key)) down.Add(e.Key); }
					else if (held.Remove(e.Key)) up.Add(e.Key);
				}
				pending.Clear();
			}
		}
		internal static void reset() { held.Clear(); down.Clear(); up.Clear(); lock (pending) pending.Clear(); }
	}
}
