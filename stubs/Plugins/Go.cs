// Small replacement of the outside tween library (Go, GoTween, ...), written from the scripts' calls.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Eases the scripts use: maps linear progress 0..1 to eased progress (1 at the end).</summary>
public enum GoEaseType { Linear, SineIn, SineOut, SineInOut, QuadInOut, ExpoInOut, BackOut, ElasticOut }

/// <summary>Which colour of the material a materialColor tween drives.</summary>
public enum GoMaterialColorType { FullColor }

/// <summary>A running tween, as handed to onComplete.</summary>
public abstract class AbstractGoTween
{
	public object target { get; protected set; }
	internal bool isKilled;

	/// <summary>Advances by dt; true when the tween has ended on its target values.</summary>
	internal abstract bool update(float dt);
	internal abstract void complete();

	/// <summary>True when the target is an engine object that has been destroyed.</summary>
	internal bool isTargetDestroyed
	{
		get { return target is UnityEngine.Object o && o == null; }
	}
}

/// <summary>Tweens the properties of a config from their values at start (after the delay) to the end values.</summary>
public class GoTween : AbstractGoTween
{
	private readonly float duration;
	private readonly float delay;
	private readonly GoEaseType easeType;
	private readonly List<Func<object, Action<float>>> starters;
	private readonly Action<AbstractGoTween> onCompleteHandler;
	private List<Action<float>> appliers;
	private float elapsed;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		delay = config.delay;
		easeType = config.easeType;
		starters = new List<Func<object, Action<float>>>(config.properties);
		onCompleteHandler = config.onCompleteHandler;
	}

	internal override bool update(float dt)
	{
		elapsed += dt;
		if (elapsed < delay)
			return false;
		if (appliers == null)
		{
			// Start values are read when the tween starts, after its delay.
			appliers = new List<Action<float>>();
			foreach (var start in starters)
				appliers.Add(start(target));
		}
		float linear = duration > 0f ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
		float eased = linear >= 1f ? 1f : Ease(easeType, linear);
		foreach (var apply in appliers)
			apply(eased);
		return linear >= 1f;
	}

	internal override void complete()
	{
		if (onCompleteHandler != null)
			onCompleteHandler(this);
	}

	internal static float Ease(GoEaseType type, float t)
	{
		float halfPi = Mathf.PI / 2f;
		switch (type)
		{
			case GoEaseType.SineIn: return 1f - Mathf.Cos(t * halfPi);
			case GoEaseType.SineOut: return Mathf.Sin(t * halfPi);
			case GoEaseType.SineInOut: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
			case GoEaseType.QuadInOut: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
			case GoEaseType.ExpoInOut:
				if (t <= 0f) return 0f;
				return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
			case GoEaseType.BackOut:
			{
				const float overshoot = 1.70158f;
				float u = t - 1f;
				return 1f + (overshoot + 1f) * u * u * u + overshoot * u * u;
			}
			case GoEaseType.ElasticOut:
				if (t <= 0f) return 0f;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
			default: return t;
		}
	}
}

/// <summary>
/// Runs every tween in the engine's frame loop. Lives on a hidden object made on first use and kept
/// across level loads; the tweens belong to that object, so destroying it drops them.
/// </summary>
public class Go : MonoBehaviour
{
	private static Go instance;
	private readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

	private static Go Instance
	{
		get
		{
			if (instance == null)
			{
				var holder = new GameObject("Go (tweens)");
				DontDestroyOnLoad(holder);
				instance = holder.AddComponent<Go>();
			}
			return instance;
		}
	}

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		var tween = new GoTween(target, duration, config);
		Instance.tweens.Add(tween);
		return tween;
	}

	public static void killAllTweensWithTarget(object target)
	{
		if (instance == null)
			return;
		foreach (var tween in instance.tweens)
			if (ReferenceEquals(tween.target, target))
				tween.isKilled = true;
		instance.tweens.RemoveAll(t => t.isKilled);
	}

	private void Update()
	{
		// A copy, as onComplete handlers start and kill tweens.
		foreach (var tween in tweens.ToArray())
		{
			if (tween.isKilled)
				continue;
			if (tween.isTargetDestroyed)
			{
				tween.isKilled = true;
				tweens.Remove(tween);
				continue;
			}
			if (tween.update(Time.deltaTime))
			{
				tween.isKilled = true;
				tweens.Remove(tween);
				tween.complete();
			}
		}
	}
}

public static class GoTweenExtensions
{
	/// <summary>Tweens the material's colour.</summary>
	public static GoTween colorTo(this Material self, float duration, Color endValue, GoMaterialColorType colorType = GoMaterialColorType.FullColor)
	{
		return Go.to(self, duration, new GoTweenConfig().materialColor(endValue, colorType));
	}
}
