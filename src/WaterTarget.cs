/*
 * Treats water as ground that never scores. Hits give score 0, arrows are not shown stuck, and the
 * camera watches for under one second with the water hit sound.
 */
using UnityEngine;

public class WaterTarget : ArrowTarget
{
	public override float GetStartViewDistance()
	{
		return 0.4f;
	}

	public override float GetEndViewDistance()
	{
		return 10f;
	}

	public override HitSoundType GetMaterialType()
	{
		return HitSoundType.Water;
	}
	
	public override Vector3 GetViewTargetPoint(Vector3 arrowTop)
	{
		return arrowTop;
	}

	public override float GetZoomOutSpeed()
	{
		return 4f;
	}
	
	public override bool IsGround()
	{
		return true;
	}
	
	public override bool KeepWatching(float timeSinceHit)
	{
		return timeSinceHit < 1f;
	}
	
	public override bool OnDirectArrowHit(RaycastHit raycastHit, float arrowSpeed, Vector3 arrowDirection, Archer archer, out int score)
	{
		score = 0;
		return false;
	}

	/// <summary>
	/// Returning false makes a stuck arrow be destroyed instead of shown.
	/// </summary>
	public override bool ShouldShowStuck()
	{
		return false;
	}
}
