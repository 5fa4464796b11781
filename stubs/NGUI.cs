// Replacement for the NGUI members the scripts call (UIRoot, NGUITools, UIWidget, UILabel, UISprite,
// UITweener, TweenAlpha, TweenWidth, Localization). Widgets keep their text, colour and size and draw
// nothing; tweens really move their value over their duration, frame by frame, in unscaled time as
// NGUI's do; Localization reads "key = value" lines from the text resource named for the language.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int activeHeight = 720;
}

public static class NGUITools
{
	/// <summary>Instantiates the prefab as a child of parent, on the parent's layer, at the local origin.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.layer = parent.layer;
		return go;
	}
}

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	/// <summary>Sprites here have no pixels; the widget keeps its size.</summary>
	public void MakePixelPerfect() { }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	float factor;
	int direction = 1;

	protected abstract void OnUpdate(float t);

	/// <summary>The tween on go, added when it has none.</summary>
	protected static T Get<T>(GameObject go) where T : UITweener
	{
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>Restarts the tween from its start towards its target; a zero duration lands at once.</summary>
	protected void Play(float duration)
	{
		this.duration = duration;
		factor = 0f;
		direction = 1;
		method = Method.Linear;
		style = Style.Once;
		enabled = true;
		if (duration <= 0f) { Sample(1f); enabled = false; }
	}

	void Update()
	{
		factor += direction * Time.unscaledDeltaTime / duration;
		if (style == Style.Loop && factor > 1f) factor -= 1f;
		else if (style == Style.PingPong && (factor > 1f || factor < 0f))
		{
			factor = factor > 1f ? 2f - factor : -factor;
			direction = -direction;
		}
		Sample(Mathf.Clamp01(factor));
		if (style == Style.Once && factor >= 1f) enabled = false;
	}

	void Sample(float f)
	{
		if (method == Method.EaseIn) f = 1f - Mathf.Cos(f * Mathf.PI * 0.5f);
		else if (method == Method.EaseOut) f = Mathf.Sin(f * Mathf.PI * 0.5f);
		else if (method == Method.EaseInOut) f = f - Mathf.Sin(f * 2f * Mathf.PI) / (2f * Mathf.PI);
		OnUpdate(f);
	}
}

public class TweenAlpha : UITweener
{
	public float from, to;

	protected override void OnUpdate(float t) { GetComponent<UIWidget>().alpha = from + (to - from) * t; }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Get<TweenAlpha>(go);
		tween.from = go.GetComponent<UIWidget>().alpha;
		tween.to = alpha;
		tween.Play(duration);
		return tween;
	}
}

public class TweenWidth : UITweener
{
	public int from, to;

	protected override void OnUpdate(float t) { GetComponent<UIWidget>().width = Mathf.RoundToInt(from + (to - from) * t); }

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth tween = Get<TweenWidth>(widget.gameObject);
		tween.from = widget.width;
		tween.to = width;
		tween.Play(duration);
		return tween;
	}
}

public static class Localization
{
	static string _language;
	static readonly Dictionary<string, string> texts = new Dictionary<string, string>();

	public static string language
	{
		get { return _language; }
		set
		{
			_language = value;
			texts.Clear();
			TextAsset asset = Resources.Load(value, typeof(TextAsset)) as TextAsset;
			if (asset == null) return;
			foreach (string line in asset.text.Split('\n'))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			}
		}
	}

	/// <summary>The text for the key, or the key itself when the language has none.</summary>
	public static string Get(string key)
	{
		string s;
		return texts.TryGetValue(key, out s) ? s : key;
	}
}
