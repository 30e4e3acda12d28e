// Small replacement of the outside spline-following library (SplineController, OnEndCallback), written from the scripts' calls.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Called when a spline has been followed to its end, with the last pose.</summary>
public delegate void OnEndCallback(Vector3 position, Quaternion rotation);

/// <summary>
/// Moves its own object through the nodes under SplineRoot (in name order) over Duration seconds:
/// a Catmull-Rom curve through the node positions, rotations turned between the nodes' rotations.
/// The nodes' world poses are taken when FollowSpline starts.
/// </summary>
public class SplineController : MonoBehaviour
{
	public GameObject SplineRoot;
	public float Duration = 10f;

	private Vector3[] positions;
	private Quaternion[] rotations;
	private OnEndCallback onEnd;
	private float elapsed;
	private bool isFollowing;

	/// <summary>The node transforms directly under SplineRoot, ordered by name.</summary>
	public Transform[] GetTransforms()
	{
		var nodes = new List<Transform>();
		foreach (Transform child in SplineRoot.transform)
			nodes.Add(child);
		nodes.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return nodes.ToArray();
	}

	public void FollowSpline(OnEndCallback onEndCallback)
	{
		Transform[] nodes = GetTransforms();
		positions = new Vector3[nodes.Length];
		rotations = new Quaternion[nodes.Length];
		for (int i = 0; i < nodes.Length; ++i)
		{
			positions[i] = nodes[i].position;
			rotations[i] = nodes[i].rotation;
		}
		onEnd = onEndCallback;
		elapsed = 0f;
		isFollowing = nodes.Length > 0;
		if (isFollowing)
			Place(0f);
	}

	/// <summary>Stops following where it is; no callback.</summary>
	public void Cancel()
	{
		isFollowing = false;
		onEnd = null;
	}

	private void Update()
	{
		if (!isFollowing)
			return;
		elapsed += Time.deltaTime;
		float progress = Duration > 0f ? Mathf.Clamp01(elapsed / Duration) : 1f;
		Place(progress);
		if (progress >= 1f)
		{
			isFollowing = false;
			OnEndCallback callback = onEnd;
			onEnd = null;
			if (callback != null)
				callback(transform.position, transform.rotation);
		}
	}

	/// <summary>Puts the object at progress 0..1 along the path, each segment taking an equal share.</summary>
	private void Place(float progress)
	{
		int last = positions.Length - 1;
		if (last == 0 || progress >= 1f)
		{
			transform.position = positions[last];
			transform.rotation = rotations[last];
			return;
		}
		float scaled = progress * last;
		int i = Mathf.Min((int)scaled, last - 1);
		float t = scaled - i;
		Vector3 p0 = positions[Mathf.Max(i - 1, 0)], p1 = positions[i], p2 = positions[i + 1], p3 = positions[Mathf.Min(i + 2, last)];
		transform.position = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t)
			+ (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
		transform.rotation = Quaternion.Slerp(rotations[i], rotations[i + 1], t);
	}
}
