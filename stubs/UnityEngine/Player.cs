// Stand-in for the Unity player: the frame loop that the start and the tests step, and the
// engine's static services (Time, Input, Application, Screen) that src/ calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace UnityEngine {
	public static class Player {
		internal static int frame;
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		// True once Application.Quit went through; the start then ends.
		public static bool hasQuit { get; internal set; }

		// Holds a key down for the next frame.
		public static void Press(KeyCode key) {
			keysDown.Add(key);
		}

		internal static bool IsDown(KeyCode key) {
			return keysDown.Contains(key);
		}

		// One frame: Update on each enabled behaviour, then the coroutines that are due.
		public static void Frame() {
			frame++;
			MonoBehaviour[] behaviours = Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>().ToArray();
			foreach (MonoBehaviour b in behaviours) {
				if (!b.destroyed && b.enabled) b.SendMessage("Update");
			}
			foreach (MonoBehaviour b in behaviours) {
				foreach (Coroutine c in b.coroutines.ToArray()) {
					if (c.Due && !b.destroyed) c.Step();
				}
				b.coroutines.RemoveAll(c => c.stopped);
			}
			keysDown.Clear();
			Thread.Sleep(10);
		}

		// Ends the scene: every live object is destroyed and the quit state is cleared.
		public static void Reset() {
			foreach (Object o in Object.FindObjectsOfType(typeof(GameObject))) Object.DestroyImmediate(o);
			Application.Reset();
			hasQuit = false;
			keysDown.Clear();
		}
	}

	public static class Time {
		private static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float realtimeSinceStartup {
			get { return (float)clock.Elapsed.TotalSeconds; }
		}
	}

	public enum KeyCode {
		Escape = 27,
	}

	public static class Input {
		public static bool GetKeyDown(KeyCode key) {
			return Player.IsDown(key);
		}
	}

	public enum SystemLanguage {
		English,
		Korean,
	}

	public static class Application {
		public static event Func<bool> wantsToQuit;

		public static SystemLanguage systemLanguage {
			get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ko" ? SystemLanguage.Korean : SystemLanguage.English; }
		}

		// Asks each wantsToQuit handler first; any false keeps the player running.
		public static void Quit() {
			if (wantsToQuit != null && wantsToQuit.GetInvocationList().Cast<Func<bool>>().Any(f => !f())) return;
			Player.hasQuit = true;
		}

		// Stand-in for the browser: prints the address.
		public static void OpenURL(string url) {
			Console.WriteLine("open " + url);
		}

		internal static void Reset() {
			wantsToQuit = null;
		}
	}

	public static class Screen {
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}
}
