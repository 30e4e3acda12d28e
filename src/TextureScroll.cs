/*
 * Scrolls the main texture of this object's material a little each frame along a set direction.
 */
using UnityEngine;

public class TextureScroll: MonoBehaviour {

	public float speed = 1.0f;
	public Vector2 direction = Vector2.one;

	Vector2 offset;
	Material material;

	void Awake () {
		material = renderer.material;
	}

	void Update () {
		// The offset grows by 0.1 × speed × direction per second, so the defaults move it 0.1 per
		// second on both axes.
		offset += 0.1f * Time.deltaTime * speed * direction;
		material.SetTextureOffset("_MainTex", offset);
	}
}
