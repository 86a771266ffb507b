// Stand-in for the NGUI user-interface library: widgets that hold their state, buttons, toggles and
// sliders that run their event delegates, and tweens that move their values over the frames. Plain
// code written for this project from the game's calls; it draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIRoot : MonoBehaviour { }

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public override float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}

public class UIPanel : UIRect
{
	[SerializeField] private float m_alpha = 1f;
	public override float alpha { get { return m_alpha; } set { m_alpha = value; } }
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] private bool m_isEnabled = true;

	public bool isEnabled { get { return enabled && m_isEnabled; } set { m_isEnabled = value; } }

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] private bool m_value;

	public bool value
	{
		get { return m_value; }
		set
		{
			if (m_value == value) return;
			m_value = value;
			EventDelegate.Execute(onChange);
		}
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}
}

public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] private float m_value = 1f;

	public float value
	{
		get { return m_value; }
		set
		{
			value = Mathf.Clamp01(value);
			if (m_value == value) return;
			m_value = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>Nothing is dragged here, so the view never leaves its start.</summary>
	public void ResetPosition() { }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>Moves a value from where it stood to a target over duration seconds, eased by animationCurve.</summary>
public abstract class UITweener : MonoBehaviour
{
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public float duration = 1f;
	protected float factor;

	protected virtual bool loops { get { return false; } }

	void Update()
	{
		factor += duration > 0f ? Time.deltaTime / duration : 1f;
		if (loops) factor -= (float)Math.Floor(factor);
		else if (factor >= 1f)
		{
			factor = 1f;
			enabled = false;
		}
		Sample(animationCurve == null ? factor : animationCurve.Evaluate(factor));
	}

	protected abstract void Sample(float f);

	/// <summary>Adds or reuses the tween; a duration of 0 sets the value at once.</summary>
	protected static T Begin<T>(GameObject go, float duration, Action<T> setFrom) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		setFrom(tween);
		tween.duration = duration;
		tween.factor = 0f;
		tween.enabled = duration > 0f;
		if (duration <= 0f) tween.Sample(1f);
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void Sample(float f) { transform.localPosition = from * (1f - f) + to * f; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		return Begin<TweenPosition>(go, duration, t => { t.from = go.transform.localPosition; t.to = pos; });
	}
}

public class TweenScale : UITweener
{
	public Vector3 from, to;
	protected override void Sample(float f) { transform.localScale = from * (1f - f) + to * f; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		return Begin<TweenScale>(go, duration, t => { t.from = go.transform.localScale; t.to = scale; });
	}
}

/// <summary>Fades the widget or panel on its object.</summary>
public class TweenAlpha : UITweener
{
	public float from, to;

	protected override void Sample(float f)
	{
		var rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = from * (1f - f) + to * f;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		var rect = go.GetComponent<UIRect>();
		return Begin<TweenAlpha>(go, duration, t => { t.from = rect == null ? 1f : rect.alpha; t.to = alpha; });
	}
}

public class TweenColor : UITweener
{
	public Color from, to;

	protected override void Sample(float f)
	{
		var widget = GetComponent<UIWidget>();
		if (widget != null) widget.color = Color.Lerp(from, to, f);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		var widget = go.GetComponent<UIWidget>();
		return Begin<TweenColor>(go, duration, t => { t.from = widget == null ? color : widget.color; t.to = color; });
	}
}

/// <summary>Spins its object about the local x axis, one turn per duration, while enabled.</summary>
public class TweenRotation : UITweener
{
	protected override bool loops { get { return true; } }
	protected override void Sample(float f) { transform.localRotation = Quaternion.Euler(360f * factor, 0f, 0f); }
}

public static class NGUITools
{
	/// <summary>A copy of the prefab under the parent, its local pose reset and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.name = prefab.name;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	/// <summary>Sound is not played here.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume) { return null; }
}

/// <summary>A method on a target script, with its parameters, run by buttons, toggles and sliders.</summary>
[Serializable]
public class EventDelegate
{
	[Serializable]
	public class Parameter
	{
		public object value;
		public Parameter() { }
		public Parameter(object value) { this.value = value; }
	}

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters = new Parameter[0];

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
		parameters = Method().GetParameters().Select(p => new Parameter()).ToArray();
	}

	private MethodInfo Method()
	{
		return target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.First(m => m.Name == methodName);
	}

	public bool Execute()
	{
		if (target == null) return false;
		Method().Invoke(target, parameters.Select(p => p.value).ToArray());
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (var del in list.ToList()) del.Execute();
	}

	/// <summary>A delegate with the same target and method as one already there is skipped.</summary>
	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		if (!list.Any(d => d.target == del.target && d.methodName == del.methodName)) list.Add(del);
	}
}
