using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as the start does, steps its frames, and keeps what it prints (the screen).
/// </summary>
public abstract class Scene : IDisposable {
	private readonly TextWriter console = Console.Out;
	private readonly StringWriter printed = new StringWriter();

	protected Scene() {
		Player.Reset();
		Console.SetOut(TextWriter.Synchronized(printed));
	}

	protected void Open() {
		new GameObject("Scene").AddComponent<MainTrigger>();
	}

	protected string[] Screen() {
		return printed.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
	}

	protected void Click(string name) {
		Start.click(name);
		Player.Frame();
	}

	protected void Run(double seconds) {
		Until(() => false, seconds);
	}

	// Runs frames until the condition holds or the time is up; tells whether it held.
	protected bool Until(Func<bool> condition, double seconds = 5) {
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition()) {
			if (clock.Elapsed.TotalSeconds > seconds) return false;
			Player.Frame();
		}
		return true;
	}

	protected bool Shows(string line) {
		return Array.IndexOf(Screen(), line) >= 0;
	}

	protected static T Find<T>(string name) {
		GameObject go = GameObject.Find(name);
		return go == null ? default(T) : go.GetComponent<T>();
	}

	public virtual void Dispose() {
		View screen = Find<View>("ScreenMain");
		if (screen != null) screen.onDestroy();
		Player.Reset();
		Console.SetOut(console);
	}
}
