/*
 * Specializes Archer for the local player. Awake marks it as player and team member. Each loaded
 * arrow gets a unique name and goes on the PlayerBow layer. Shooting, returning from the arrow
 * camera and leaving the arrow view are exposed as events.
 */
using System;
using UnityEngine;

public class Player : Archer {
	#region AppDelegate methods
	
	private void Awake() {
		ArcherAwake();
		
		isPlayerTeam = true;
		isPlayer = true;
	}
	
	#endregion
	
	#region Delegates
	
	public delegate void PlayerShootEventHandler(ArrowControls arrowControls);
	public event PlayerShootEventHandler OnPlayerShoot;
	
	public delegate void PlayerArrowCamReturnedHandler();
	public event PlayerArrowCamReturnedHandler OnPlayerArrowCameraReturned;
	
	public delegate void PlayerStopWatchingArrowHandler();
	public event PlayerStopWatchingArrowHandler OnStopWatchingArrow;
	
	#endregion

	public override void LoadArrow() {
		base.LoadArrow();
		
		// The instance ID makes each loaded arrow's name unique.
		loadedArrowControls.name = "UserArrow " + loadedArrowControls.gameObject.GetInstanceID();
		
		MiscUtilities.SetLayerRecursively(loadedArrowControls.gameObject, (int)Layers.Layer.PlayerBow);
	}
	
	public void OnArrowCameraReturned() {
		if (OnPlayerArrowCameraReturned != null) { OnPlayerArrowCameraReturned(); }
	}
	
	protected override void OnArrowEvent(ArrowControls sender, ArrowControls.ArrowEvent _event) {
		print("Player.OnArrowEvent:" + _event.Type);
		// Listeners hear about leaving the arrow camera before the base class handles the event.
		if (_event.Type == ArrowControls.ArrowEvent.EType.StopWatching) { // player switches out of arrow cam
			if (OnStopWatchingArrow != null) { OnStopWatchingArrow(); }
		}
		
		base.OnArrowEvent(sender, _event);
	}
	
	public override void OnShoot() {
		base.OnShoot();
		
		// The event gets the arrow just shot; LoadArrow runs afterwards, so the next arrow does
		// not replace it first.
		if (OnPlayerShoot != null) { OnPlayerShoot(shotArrowControls); }
		
		LoadArrow();
	}
}
