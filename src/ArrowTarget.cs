using UnityEngine;

/// <summary>
/// Base for anything an arrow can hit. Subclasses supply camera view distances, the hit sound,
/// scoring and how the arrow is shown.
/// </summary>
public abstract class ArrowTarget : MonoBehaviour
{
	public enum HitSoundType
	{
		Wood,
		Vibrate,
		Metal,
		Water,
		Grass,
	}

	public abstract float GetEndViewDistance();
	public abstract HitSoundType GetMaterialType();
	public abstract float GetStartViewDistance();
	public abstract Vector3 GetViewTargetPoint(Vector3 arrowTop);
	public abstract float GetZoomOutSpeed();
	/// <summary>
	/// The camera stays on the hit while this returns true.
	/// </summary>
	public abstract bool KeepWatching(float timeSinceHit);
	/// <summary>
	/// Implementations must always assign score. Both shown overrides return false.
	/// </summary>
	public abstract bool OnDirectArrowHit(RaycastHit raycastHit, float arrowSpeed, Vector3 arrowDirection, Archer archer, out int score);

	/// <summary>
	/// Whether the target is considered to be the ground.
	/// If so, players cannot try to take their arrow again.
	/// </summary>
	public virtual bool IsGround()
	{
		return false;
	}

	/// <summary>
	/// Whether the camera should shake when an arrow hits the target.
	/// </summary>
	public virtual bool ShouldShakeCamera()
	{
		return false;
	}

	/// <summary>
	/// Whether a stuck arrow should be shown in its 'stuck' or 'flying' state.
	/// If not, the arrow is just destroyed.
	/// </summary>
	public virtual bool ShouldShowStuck()
	{
		return true;
	}
}
