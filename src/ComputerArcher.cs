/*
 * Configures an archer that is not the player: runs the shared ArcherAwake setup, caches the "Bow"
 * child, and can hide itself entirely.
 */
using UnityEngine;

public class ComputerArcher : Archer {

	public float				accuracy						= 0.95f;
	public float				releaseSpeed					= 3.0f;
	public float				choosingDuration				= 3;
	
 	bool						isHoldingArrow					= false;

	public GameObject			bowGO {get; private set;}
	#region Init
	private void Awake(){
		ArcherAwake();

		bowGO = transform.Find( "Bow" ).gameObject;
		isPlayer = false;
	}
	#endregion
	#region API
	public void Deactivate(){
		gameObject.SetActive( false );
	}
	#endregion

}
