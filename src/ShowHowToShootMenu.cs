/*
 * Plays the shooting tutorial as a video board followed by an explanation board and an Ok command.
 * When the menu finishes, it records that the tutorial was shown.
 */
using UnityEngine;

public class ShowHowToShootMenu : Menu {  
	
	#region AppDelegate methods
	
	private void Awake() {
		MenuAwake();
		
		name = "Show how to shoot Menu";
		
		// Clips are picked by handedness once, when the menu wakes; null leaves out a fourth clip.
		AddVideoMenuBoard(
			ConfigurationManager.Instance.isRightHanded ? "Shooting1" : "ShootingL1", 
			ConfigurationManager.Instance.isRightHanded ? "Shooting2" : "ShootingL2", 
			ConfigurationManager.Instance.isRightHanded ? "Shooting3" : "ShootingL3",
			null
		);
		AddStaticMenuBoard(IconType.None, "HowToShoot", Size.Medium);
		AddCommandMenuBoard(IconType.None , Command.Ok);
	}
		
	#endregion
		
	/// <summary>
	/// The flag is set and the change is broadcast before the base Finish runs.
	/// </summary>
	protected override void Finish() {
		// set tutorial flag
		ConfigurationManager.Instance.hasShownTutorial = true;
		ConfigurationManager.Instance.SendOnConfigurationChangedEvent();
		
		base.Finish();
	}
	
	void FixedUpdate() {
		MenuFixedUpdate();
	}
	
	void Update() {
		MenuUpdate();
	}
}
