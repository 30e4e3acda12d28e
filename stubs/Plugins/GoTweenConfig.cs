// Small replacement of the outside tween library (GoTweenConfig, GoTweenUtils), written from the scripts' calls.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What a tween animates and how. Each property is kept as a starter: given the target when the
/// tween starts, it reads the start value and returns the setter for an eased progress (exact end at 1).
/// </summary>
public class GoTweenConfig
{
	internal readonly List<Func<object, Action<float>>> properties = new List<Func<object, Action<float>>>();
	internal GoEaseType easeType = GoEaseType.Linear;
	internal float delay;
	internal Action<AbstractGoTween> onCompleteHandler;

	/// <summary>A float property or field of the target, by name; its setter runs on every step.</summary>
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		properties.Add(target =>
		{
			var get = GoTweenUtils.getterForProperty<Func<float>>(target, propertyName);
			var set = GoTweenUtils.setterForProperty<Action<float>>(target, propertyName);
			float from = get();
			float to = isRelative ? from + endValue : endValue;
			return t => set(t == 1f ? to : from + (to - from) * t);
		});
		return this;
	}

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
	{
		return vector(endValue, isRelative, tr => tr.position, (tr, v) => tr.position = v);
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return vector(endValue, isRelative, tr => tr.localPosition, (tr, v) => tr.localPosition = v);
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return vector(endValue, isRelative, tr => tr.localScale, (tr, v) => tr.localScale = v);
	}

	/// <summary>The same local scale on all three axes.</summary>
	public GoTweenConfig scale(float endValue)
	{
		return scale(new Vector3(endValue, endValue, endValue));
	}

	public GoTweenConfig rotation(Quaternion endValue)
	{
		return turn(endValue, false);
	}

	public GoTweenConfig localRotation(Quaternion endValue)
	{
		return turn(endValue, true);
	}

	/// <summary>Local rotation to the given Euler angles.</summary>
	public GoTweenConfig localRotation(Vector3 endEulerAngles)
	{
		return turn(Quaternion.Euler(endEulerAngles), true);
	}

	/// <summary>World rotation to the given Euler angles.</summary>
	public GoTweenConfig eulerAngles(Vector3 endValue)
	{
		return turn(Quaternion.Euler(endValue), false);
	}

	/// <summary>The colour of the material of the target (a Material, or the renderer of a Renderer, GameObject or component).</summary>
	public GoTweenConfig materialColor(Color endValue, GoMaterialColorType colorType = GoMaterialColorType.FullColor)
	{
		properties.Add(target =>
		{
			Material material = materialOf(target);
			if (material == null)
				return t => { };
			Color from = material.color;
			return t => material.color = t == 1f ? endValue : new Color(
				from.r + (endValue.r - from.r) * t, from.g + (endValue.g - from.g) * t,
				from.b + (endValue.b - from.b) * t, from.a + (endValue.a - from.a) * t);
		});
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}

	private GoTweenConfig vector(Vector3 endValue, bool isRelative, Func<Transform, Vector3> get, Action<Transform, Vector3> set)
	{
		properties.Add(target =>
		{
			Transform tr = transformOf(target);
			Vector3 from = get(tr);
			Vector3 to = isRelative ? from + endValue : endValue;
			return t => set(tr, t == 1f ? to : from + (to - from) * t);
		});
		return this;
	}

	/// <summary>Rotations turn the short way (spherical interpolation).</summary>
	private GoTweenConfig turn(Quaternion endValue, bool local)
	{
		properties.Add(target =>
		{
			Transform tr = transformOf(target);
			Quaternion from = local ? tr.localRotation : tr.rotation;
			return t =>
			{
				Quaternion q = t == 1f ? endValue : Quaternion.Slerp(from, endValue, t);
				if (local)
					tr.localRotation = q;
				else
					tr.rotation = q;
			};
		});
		return this;
	}

	private static Transform transformOf(object target)
	{
		if (target is Transform tr) return tr;
		if (target is GameObject go) return go.transform;
		if (target is Component c) return c.transform;
		throw new ArgumentException("tween target has no transform: " + target);
	}

	private static Material materialOf(object target)
	{
		if (target is Material m) return m;
		Renderer r = target as Renderer;
		if (r == null && target is GameObject go) r = go.GetComponent<Renderer>();
		if (r == null && target is Component c) r = c.GetComponent<Renderer>();
		return r != null ? r.material : null;
	}
}

public static class GoTweenUtils
{
	/// <summary>A delegate (e.g. Action&lt;float&gt;) that sets the named property or field of the target, any access level.</summary>
	public static T setterForProperty<T>(object target, string propertyName) where T : Delegate
	{
		MemberInfo member = findMember(target, propertyName);
		Type valueType = typeof(T).GetMethod("Invoke").GetParameters()[0].ParameterType;
		ParameterExpression value = Expression.Parameter(valueType, "value");
		Expression access = Expression.MakeMemberAccess(Expression.Constant(target, target.GetType()), member);
		Expression body = Expression.Block(typeof(void), Expression.Assign(access, Expression.Convert(value, access.Type)));
		return Expression.Lambda<T>(body, value).Compile();
	}

	/// <summary>A delegate (e.g. Func&lt;bool&gt;) that reads the named property or field of the target, any access level.</summary>
	public static T getterForProperty<T>(object target, string propertyName) where T : Delegate
	{
		MemberInfo member = findMember(target, propertyName);
		Type valueType = typeof(T).GetMethod("Invoke").ReturnType;
		Expression access = Expression.MakeMemberAccess(Expression.Constant(target, target.GetType()), member);
		return Expression.Lambda<T>(Expression.Convert(access, valueType)).Compile();
	}

	private static MemberInfo findMember(object target, string name)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			MemberInfo member = (MemberInfo)type.GetProperty(name, flags) ?? type.GetField(name, flags);
			if (member != null)
				return member;
		}
		throw new MissingMemberException(target.GetType().Name, name);
	}
}
