// Stand-in for the NGUI widgets that src/ uses, compiled into the program. Nothing is drawn: a
// label's text or a sprite's name prints one line when it changes, "<parent>/<name>: <value>".
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

static public class NGUITools {
	static public GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		go.transform.parent = parent.transform;
		return go;
	}
}

public class UIPanel : MonoBehaviour {
	public int depth;
	public float alpha = 1f;
}

public class UIWidget : MonoBehaviour {
	protected void Show(ref string shown, string value) {
		if (shown == value) return;
		shown = value;
		print(transform.parent.name + "/" + name + ": " + value);
	}
}

public class UILabel : UIWidget {
	private string mText;

	public string text {
		get { return mText; }
		set { Show(ref mText, value); }
	}
}

public class UISprite : UIWidget {
	private string mSpriteName;

	public string spriteName {
		get { return mSpriteName; }
		set { Show(ref mSpriteName, value); }
	}
}

public class UIGrid : MonoBehaviour {
	public List<Transform> GetChildList() {
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i) list.Add(transform.GetChild(i));
		return list;
	}
}

public class UICenterOnChild : MonoBehaviour {
	public Action onFinished;

	public GameObject centeredObject { get; private set; }

	// What a drag that settles on the target does.
	public void CenterOn(Transform target) {
		centeredObject = target.gameObject;
		if (onFinished != null) onFinished();
	}
}

public class EventDelegate {
	public delegate void Callback();
}

public abstract class UITweener : MonoBehaviour {
	public enum Style {
		Once,
	}

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;

	private float startTime = -1f;
	private EventDelegate.Callback onFinished;

	public void SetOnFinished(EventDelegate.Callback del) {
		onFinished = del;
	}

	protected void Restart(float duration, float delay) {
		this.duration = duration;
		this.delay = delay;
		startTime = -1f;
		enabled = true;
	}

	// The start is taken at the first frame, so a delay set after Begin still counts.
	private void Update() {
		float now = Time.realtimeSinceStartup;
		if (startTime < 0f) startTime = now + delay;
		if (now < startTime) return;
		float factor = duration > 0f ? Math.Min(1f, (now - startTime) / duration) : 1f;
		OnUpdate(factor);
		if (factor < 1f) return;
		// Disabled before the callback, which may Begin this tween again.
		enabled = false;
		if (onFinished != null) onFinished();
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor) {
		GetComponent<UIPanel>().alpha = from + (to - from) * factor;
	}

	static public TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f) {
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null) tween = go.AddComponent<TweenAlpha>();
		tween.from = go.GetComponent<UIPanel>().alpha;
		tween.to = alpha;
		tween.Restart(duration, delay);
		return tween;
	}
}

static public class Localization {
	static private Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static private int mLanguage;

	static public string[] knownLanguages { get; private set; }

	static public string language {
		get { return knownLanguages[mLanguage]; }
		set { mLanguage = Array.IndexOf(knownLanguages, value); }
	}

	// The first row is KEY and then the languages; each further row a key and its texts.
	static public bool LoadCSV(TextAsset asset) {
		mDictionary.Clear();
		foreach (string line in asset.text.Split('\n')) {
			string[] cells = line.TrimEnd('\r').Split(',');
			if (cells.Length > 1) mDictionary[cells[0]] = cells.Skip(1).ToArray();
		}
		knownLanguages = mDictionary["KEY"];
		return true;
	}

	// The key itself when it has no text in the current language.
	static public string Get(string key) {
		string[] texts;
		return mDictionary.TryGetValue(key, out texts) && mLanguage < texts.Length ? texts[mLanguage] : key;
	}
}
