using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The Unity player's part: creates the scene's one GameObject with MainTrigger and runs frames
/// until Application.Quit. Each line on stdin stands for the mouse (see click).
/// </summary>
public static class Start {
	public static int Main() {
		Console.OutputEncoding = new UTF8Encoding(false);
		ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		Thread reader = new Thread(() => {
			string read;
			while ((read = Console.ReadLine()) != null) {
				lines.Enqueue(read.Trim());
			}
		});
		reader.IsBackground = true;
		reader.Start();

		new GameObject("Scene").AddComponent<MainTrigger>();

		string line;
		while (!Player.hasQuit) {
			while (lines.TryDequeue(out line)) {
				click(line);
			}
			Player.Frame();
		}
		return 0;
	}

	/// <summary>
	/// A button's name presses it: onPressButton, then onClickButton(button), to the view that
	/// holds it, as the prefab's button wiring does. A help page's name drags the pager there.
	/// Escape holds that key for one frame.
	/// </summary>
	public static void click(string name) {
		if (name == "Escape") {
			Player.Press(KeyCode.Escape);
			return;
		}

		GameObject target = GameObject.Find(name);
		if (target == null || target.transform.parent == null) {
			return;
		}

		UICenterOnChild pager = target.transform.parent.GetComponent<UICenterOnChild>();
		if (pager != null) {
			pager.CenterOn(target.transform);
			return;
		}

		View view = target.GetComponentInParent<View>();
		if (view != null) {
			view.gameObject.SendMessage("onPressButton");
			view.gameObject.SendMessage("onClickButton", target);
		}
	}
}
