using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small static helpers shared by the scripts: scene lookups, hierarchy walks, vector and angle
/// arithmetic, and reading text resources.
/// </summary>
public class MiscUtilities
{
	/// <summary>
	/// The component of type T on the active object with this name. A missing object or component
	/// logs an error and gives null instead of throwing.
	/// </summary>
	public static T GetComponentSafely<T>(string objectName) where T : Component
	{
		GameObject go = GameObject.Find(objectName);
		if (go == null)
		{
			Debug.LogError("No object named " + objectName + " found");
			return null;
		}

		T component = go.GetComponent<T>();
		if (component == null)
		{
			Debug.LogError("Object " + objectName + " has no " + typeof(T).Name);
		}
		return component;
	}

	/// <summary>
	/// The lines of the TextAsset Resources/&lt;resourceName&gt;.txt, without line ends. A missing
	/// resource logs an error and gives no lines.
	/// </summary>
	public static string[] GetLinesFromTextResource(string resourceName)
	{
		TextAsset textAsset = Resources.Load(resourceName) as TextAsset;
		if (textAsset == null)
		{
			Debug.LogError("No text resource " + resourceName + " found");
			return new string[0];
		}

		// Files saved on Windows end their lines with "\r\n"; the "\r" is dropped too.
		string[] lines = textAsset.text.Split('\n');
		for (int i = 0; i < lines.Length; ++i)
		{
			lines[i] = lines[i].TrimEnd('\r');
		}
		return lines;
	}

	/// <summary>
	/// The vector projected onto the horizontal plane: y set to 0.
	/// </summary>
	public static Vector3 GetHorizontalComponent(Vector3 vector)
	{
		return new Vector3(vector.x, 0, vector.z);
	}

	/// <summary>
	/// The angle in degrees wrapped into -180..180, so 315 gives -45.
	/// </summary>
	public static float NormalizeDegAngle(float angle)
	{
		angle %= 360;
		if (angle > 180)
		{
			angle -= 360;
		}
		else if (angle < -180)
		{
			angle += 360;
		}
		return angle;
	}

	/// <summary>
	/// The first object with this name below parent, searched depth first, inactive ones included
	/// (the German menu texts start inactive). Null if there is none.
	/// </summary>
	public static GameObject FindInChildren(GameObject parent, string name)
	{
		foreach (Transform child in parent.transform)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
			GameObject found = FindInChildren(child.gameObject, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Puts the object and everything below it on this layer.
	/// </summary>
	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	/// <summary>
	/// Moves the object to the target's position while its children keep their place in the
	/// world.
	/// </summary>
	public static void MoveWithoutMovingChildren(GameObject go, Transform target)
	{
		Transform goTransform = go.transform;
		List<Transform> children = new List<Transform>();
		List<Vector3> childPositions = new List<Vector3>();
		foreach (Transform child in goTransform)
		{
			children.Add(child);
			childPositions.Add(child.position);
		}

		// The target's position is read before anything moves, so the target may be a child.
		goTransform.position = target.position;

		for (int i = 0; i < children.Count; ++i)
		{
			children[i].position = childPositions[i];
		}
	}

	/// <summary>
	/// The part of the name after its last underscore, so "PlayerPosition_Self" gives "Self". A
	/// name without one is returned whole.
	/// </summary>
	public static string GetPostfix(string name)
	{
		return name.Substring(name.LastIndexOf('_') + 1);
	}

	/// <summary>
	/// The material of the renderer whose collider the ray hit, or null if the hit object has no
	/// renderer.
	/// </summary>
	public static Material GetMaterialFromRaycastHit(RaycastHit hit)
	{
		Renderer hitRenderer = hit.collider.GetComponent<Renderer>();
		if (hitRenderer == null)
		{
			return null;
		}
		return hitRenderer.material;
	}
}
