/*
 * Scores arrow hits on a bullseye by how far the hit's texture coordinate lies from the texture
 * centre, mapping that distance to rings 11 down to 1, or 0 outside them. On a direct hit it may
 * schedule a phone vibration and rejects arrows arriving from behind the face. For a scoring hit
 * it spawns floating score text parented to the target and reports the score to the in-game menu
 * and the archer. The other overrides supply fixed camera distances, a 2.5-second watch window and
 * the vibrate hit sound.
 */
using UnityEngine;

public class BullseyeTarget : ArrowTarget
{
	private Transform bullseyeTransform;
	/// <summary>
	/// Width of the centre target's main texture, used to turn texture-coordinate distances into
	/// pixels so the ring thresholds apply.
	/// </summary>
	private int textureWidthInPixels;
	public float scoreTextScale = 7.5f;
	public float scoreTextSpeed = 2f;
	public float scoreTextGrowDuration = 0.2f;
	public float scoreTextFadeoutTime = 10f;
	public float scoreTextVertOffset = 1f;
	public float scoreTextLargeScale = 1f;
	public float scoreTextSmallScale = 1f;
	public float zoomOutSpeed = 5f;
	private GameObject scoreTextPrefab;
	private SoundSource bullseyeSound;
	private float vibrateDelay = 0.1f;

	void Awake()
	{
		bullseyeTransform = transform.Find("CenterTarget");
		textureWidthInPixels = bullseyeTransform.renderer.material.mainTexture.width;
		scoreTextPrefab = Resources.Load("AllyScoreText") as GameObject;
		bullseyeSound = transform.Find("BullseyeSound").GetComponent<SoundSource>();
	}

	public override HitSoundType GetMaterialType()
	{
		return HitSoundType.Vibrate;
	}

	public override float GetEndViewDistance()
	{
		return 10f;
	}

	public override float GetStartViewDistance()
	{
		return 0.25f;
	}
	
	public override Vector3 GetViewTargetPoint(Vector3 arrowTop)
	{
		return arrowTop;
	}

	public override float GetZoomOutSpeed()
	{
		return zoomOutSpeed;
	}
	
	public override bool KeepWatching(float timeSinceHit)
	{
		return timeSinceHit < 2.5f;
	}
	
	public override bool OnDirectArrowHit(RaycastHit raycastHit, float arrowSpeed, Vector3 arrowDirection, Archer archer, out int score)
	{
		// Vibration is scheduled before the direction check, so arrows that are rejected also
		// trigger it.
		if (ConfigurationManager.Instance.vibrate)
			Invoke("Vibrate", vibrateDelay);
		
		score = 0;
		// An arrow counts only when it travels toward the centre target's negative local z. Any
		// other arrow returns at once with score 0.
		Vector3 localDirection = bullseyeTransform.InverseTransformDirection(arrowDirection);
		bool shouldStick = localDirection.z < 0f;
		if (!shouldStick)
			return false;

		Vector2 textureCoords = raycastHit.textureCoord;
		float texCoordDistX = textureCoords.x - 0.5f;
		float texCoordDistY = textureCoords.y - 0.5f;
		float texCoordDist = Mathf.Sqrt(texCoordDistX * texCoordDistX + texCoordDistY * texCoordDistY);
		// Twice the centre distance in pixels. For example, a hit at (0.75, 0.5) on a 1024-wide
		// texture gives 2 × 0.25 × 1024 = 512, which lands in ring 2.
		float textureCoordsPixelDistance = 2f * texCoordDist * textureWidthInPixels;

		int ring = 0;
		// Ring radii are given for a 1024-pixel texture and scale with the width: 1536 gives 1.5.
		float scale = textureWidthInPixels / 1024f;
		// Rings are tested from the inside out, so the first threshold met wins. Anything beyond
		// 611 scaled pixels stays ring 0 and scores nothing, and only ring 11 plays the bullseye
		// sound.
		if (textureCoordsPixelDistance <= 30 * scale) { bullseyeSound.Play(); ring = 11; }
		else if (textureCoordsPixelDistance <= 62 * scale) ring = 10;
		else if (textureCoordsPixelDistance <= 124 * scale) ring = 9;
		else if (textureCoordsPixelDistance <= 187 * scale) ring = 8;
		else if (textureCoordsPixelDistance <= 249 * scale) ring = 7;
		else if (textureCoordsPixelDistance <= 311 * scale) ring = 6;
		else if (textureCoordsPixelDistance <= 373 * scale) ring = 5;
		else if (textureCoordsPixelDistance <= 436 * scale) ring = 4;
		else if (textureCoordsPixelDistance <= 498 * scale) ring = 3;
		else if (textureCoordsPixelDistance <= 560 * scale) ring = 2;
		else if (textureCoordsPixelDistance <= 611 * scale) ring = 1;

		score = ring;
		print("Target hit, textureCoords: " + textureCoords + " distInPixels: " + textureCoordsPixelDistance + " ring: " + ring + " score:  " + score);
			
		// Add score
		if (score > 0)
		{
			// The text appears slightly above the hit point, turned like the target, with the 0.1
			// and 0.01 factors scaling the inspector values down.
			GameObject scoreTextObject = Instantiate(scoreTextPrefab, raycastHit.point + 0.1f * scoreTextVertOffset * Vector3.up, bullseyeTransform.rotation) as GameObject;
			ScoreText scoreText = scoreTextObject.GetComponent<ScoreText>();
			scoreText.transform.localScale = 0.01f * scoreTextScale * Vector3.one;
			scoreText.risingSpeed = 0.1f * scoreTextSpeed;
			// Ring 11 adds an exclamation mark and doubles the large scale below.
			scoreText.text = ring == 11 ? string.Format("{0}!", score) : string.Format("{0}", score);
			scoreText.growDuration = scoreTextGrowDuration;
			scoreText.fadeOutTime = scoreTextFadeoutTime;
			scoreText.transform.parent = bullseyeTransform;
			scoreText.largeScale = ring == 11 ? scoreTextLargeScale * 2 : scoreTextLargeScale;
			scoreText.smallScale = scoreTextSmallScale;
			scoreText.fadeOutEndValue = 0.5f;
			Singletons.ingameMenu.AddToAllyScore(score);
			archer.ScoreHit(score);
		}

		// Every path returns false, scoring hits included.
		return false;
	}

	public override bool ShouldShakeCamera()
	{
		return true;
	}

	void Vibrate()
	{
		Handheld.Vibrate();
	}
}
