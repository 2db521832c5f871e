// Stand-in for Unity's Resources and its assets: loads from the Resources folder beside the
// program. A .csv or .txt file is a TextAsset, a .wav an AudioClip, and a .prefab an indented text
// file, one line per GameObject (two spaces deeper for a child): its name, then its components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class Resources {
		public static Object Load(string path) {
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type type) {
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			Object asset;
			switch (Path.GetExtension(file)) {
			case ".wav":
				asset = new AudioClip();
				break;
			case ".prefab":
				asset = ReadPrefab(File.ReadAllLines(file));
				break;
			default:
				asset = new TextAsset(File.ReadAllText(file));
				break;
			}
			asset.name = Path.GetFileName(path);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		// Builds the prefab as a template: objects outside the scene that Instantiate copies.
		private static GameObject ReadPrefab(string[] lines) {
			List<GameObject> path = new List<GameObject>();
			foreach (string line in lines.Where(l => l.Trim().Length > 0)) {
				int depth = (line.Length - line.TrimStart().Length) / 2;
				string[] words = line.Trim().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
				GameObject go = new GameObject(words[0], false);
				foreach (string component in words.Skip(1)) go.AddComponent(FindType(component));
				if (depth > 0) go.transform.parent = path[depth - 1].transform;
				path.RemoveRange(depth, path.Count - depth);
				path.Add(go);
			}
			return path[0];
		}

		private static Type FindType(string name) {
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null);
		}

		public static void UnloadUnusedAssets() {
		}
	}

	public class TextAsset : Object {
		public TextAsset(string text) {
			this.text = text;
		}

		public string text { get; private set; }
	}

	public class AudioClip : Object {
	}

	// Stand-in for the speaker: Play prints the clip's name.
	public class AudioSource : Behaviour {
		public AudioClip clip;

		public void Play() {
			Console.WriteLine("sound " + clip.name);
		}

		public void Stop() {
		}
	}

	// Stand-in for the renderer: nothing is drawn, so a replacement shader changes nothing.
	public class Camera : Behaviour {
		public void SetReplacementShader(Shader shader, string replacementTag) {
		}
	}

	public class Shader : Object {
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
	}

	public static class WWW {
		public static string UnEscapeURL(string s) {
			return Uri.UnescapeDataString(s);
		}
	}
}
