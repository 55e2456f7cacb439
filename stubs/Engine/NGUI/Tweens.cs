// Stand-in for NGUI (not available here): tweens (UITweener, TweenPosition, TweenColor), with the members
// the game calls. A tween advances in Update by Time.deltaTime while it is enabled, after its delay; a
// Once tween reaches its end value after `duration` seconds, runs onFinished and disables itself.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	/// <summary>The tween whose onFinished delegates are running.</summary>
	public static UITweener current;

	public Style style = Style.Once;
	public float duration = 1;
	public float delay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float factor;
	bool forward = true;
	bool started;
	float startTime;

	float amountPerDelta { get { return duration > 0 ? 1 / duration : 1000; } }

	void Update()
	{
		if (!started)
		{
			started = true;
			startTime = Time.time + delay;
		}
		if (Time.time < startTime)
			return;
		factor += (forward ? amountPerDelta : -amountPerDelta) * Time.deltaTime;
		if (style == Style.Loop && factor > 1)
			factor -= Mathf.FloorToInt(factor);
		else if (style == Style.PingPong && (factor > 1 || factor < 0))
		{
			factor = factor > 1 ? 2 - factor : -factor;
			forward = !forward;
		}
		bool finished = style == Style.Once && (duration == 0 || factor >= 1 || factor <= 0);
		if (!finished)
		{
			Sample(factor, false);
			return;
		}
		factor = Mathf.Clamp(factor, 0, 1);
		Sample(factor, true);
		enabled = false;
		EventDelegate.Execute(onFinished, ref current, this);
	}

	/// <summary>Applies the value at the given point of the tween (linear).</summary>
	public void Sample(float at, bool isFinished)
	{
		OnUpdate(Mathf.Clamp(at, 0, 1), isFinished);
	}

	protected abstract void OnUpdate(float at, bool isFinished);

	/// <summary>Plays towards `to` (forward) or back towards `from`, from where it is now.</summary>
	public void Play(bool playForward)
	{
		forward = playForward;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Plays back the other way: to `from` if it has moved at all, else to `to`.</summary>
	public void Toggle()
	{
		forward = factor <= 0;
		enabled = true;
	}

	/// <summary>Adds the tween to the object (or reuses it) and starts it afresh from the current value.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		var tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.started = false;
		tween.duration = duration;
		tween.factor = 0;
		tween.forward = true;
		tween.style = Style.Once;
		tween.enabled = true;
		return tween;
	}
}

/// <summary>Moves the object's local position from `from` to `to`.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 position
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float at, bool isFinished)
	{
		position = Vector3.Lerp(from, to, at);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		var tween = Begin<TweenPosition>(go, duration);
		tween.from = tween.position;
		tween.to = pos;
		if (duration <= 0)
		{
			tween.Sample(1, true);
			tween.enabled = false;
		}
		return tween;
	}
}

/// <summary>Fades the colour of the object's widget (or the first one below it) from `from` to `to`.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget widget
	{
		get
		{
			var own = GetComponent<UIWidget>();
			return own != null ? own : GetComponentInChildren<UIWidget>();
		}
	}

	public Color color
	{
		get { var w = widget; return w != null ? w.color : Color.black; }
		set { var w = widget; if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float at, bool isFinished)
	{
		color = new Color(from.r + (to.r - from.r) * at, from.g + (to.g - from.g) * at, from.b + (to.b - from.b) * at, from.a + (to.a - from.a) * at);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		var tween = Begin<TweenColor>(go, duration);
		tween.from = tween.color;
		tween.to = color;
		if (duration <= 0)
		{
			tween.Sample(1, true);
			tween.enabled = false;
		}
		return tween;
	}
}
