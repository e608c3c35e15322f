// Stand-in for Unity's scenes (UnityEngine.SceneManagement): scenes are built by builders the host registers
// (EngineHost.registerScene); loading by name, single or additive, at the start of the next frame; a single load
// destroys every object not marked DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	static class Scenes
	{
		internal sealed class Data
		{
			internal string name;
			internal int index = -1;
			internal bool asset;
		}

		internal static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
		internal static readonly List<Data> loaded = new List<Data>();
		internal static readonly Data ddol = new Data { name = "DontDestroyOnLoad" }, assets = new Data { name = "", asset = true };
		static readonly List<KeyValuePair<string, bool>> requests = new List<KeyValuePair<string, bool>>();
		static Data _active;
		internal static Data building;

		internal static Data active {
			get { if (_active == null) loaded.Add(_active = new Data { name = "" }); return _active; }
		}

		internal static string nameOf(int index) { return index >= 0 && index < builders.Count ? builders[index].Key : null; }

		internal static void request(string name, bool additive) { requests.Add(new KeyValuePair<string, bool>(name, additive)); }

		internal static void runRequests() {
			var l = requests.ToArray();
			requests.Clear();
			foreach (var r in l) load(r.Key, r.Value);
		}

		internal static void load(string name, bool additive) {
			int i = builders.FindIndex(b => b.Key == name);
			if (i < 0) { Console.Error.WriteLine("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
			if (!additive) {
				foreach (var g in Engine.all.ToArray())
					if (!g.destroyed && g.tf.parentTf == null && loaded.Contains(g.sceneRef)) Engine.destroyNow(g);
				loaded.Clear();
			}
			var scene = new Data { name = name, index = i };
			loaded.Add(scene);
			if (!additive || _active == null) _active = scene;
			building = scene;
			try { builders[i].Value(); } catch (Exception e) { Engine.log(e); } finally { building = null; }
			Engine.refreshAll();
		}

		internal static void reset() { builders.Clear(); loaded.Clear(); requests.Clear(); _active = null; building = null; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly Scenes.Data data;
		internal Scene(Scenes.Data data) { this.data = data; }
		public string name { get { return data?.name; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(Scenes.active); }
		/// <summary>
		/// Only an exact builder name matches, where Unity also accepts a scene path.
		/// </summary>
		public static void LoadScene(string sceneName) { Scenes.request(sceneName, false); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Scenes.request(sceneName, mode == LoadSceneMode.Additive); }
	}
}
