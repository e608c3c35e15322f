// Stand-in for Unity's coroutine scheduler and yield instructions: null (next frame), WaitForSeconds (scaled
// time), WaitForFixedUpdate, a nested IEnumerator or Coroutine (waits for it), WWW (waits until done).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}

	static class Coroutines
	{
		internal enum Phase { Fixed, Frame }
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine start(MonoBehaviour owner, IEnumerator routine) {
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy || !owner.gameObject.live) {
				// This stub writes the message straight to stderr, so logMessageReceivedThreaded
				// never sees it, while Unity logs it as an error through its log handler.
				Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			running.Add(co);
			advance(co);
			return co;
		}

		internal static void stop(MonoBehaviour owner) {
			foreach (var co in running) if (co.owner == (object) owner) co.done = true;
		}

		// Runs the coroutine to its next yield.
		static void advance(Coroutine co) {
			while (!co.done) {
				if (co.stack.Count == 0) { co.done = true; return; }
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); } catch (Exception e) { Engine.log(e); co.done = true; return; }
				if (!more) { co.stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = y;
				co.frame = Time.frameCount;
				if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
				return;
			}
		}

		static bool ready(Coroutine co, Phase phase) {
			var w = co.wait;
			if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
			if (phase != Phase.Frame || co.frame == Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.until;
			if (w is Coroutine c) return c.done;
			if (w is WWW www) return www.isDone;
			return true;
		}

		internal static void step(Phase phase) {
			foreach (var co in running.ToArray())
				if (!co.done && (!co.owner || !co.owner.gameObject.activeInHierarchy)) co.done = true;
				else if (!co.done && ready(co, phase)) advance(co);
			running.RemoveAll(c => c.done);
		}

		internal static void reset() { foreach (var co in running) co.done = true; running.Clear(); }
	}
}
