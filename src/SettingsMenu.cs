/*
 * Builds the settings menu with on/off boards for each setting. The vibration board appears only
 * on devices that support vibration. The music and handedness boards are left out in the web
 * player. Resume closes the list.
 */
using UnityEngine;

public class SettingsMenu : Menu {
	
	#region AppDelegate methods
	
	private void Awake() {
		MenuAwake();
		
		name = "Settings Menu";
		
		AddStaticMenuBoard(IconType.None, "Settings", Size.Small);
		
		if (SystemInfo.supportsVibration) {
			// The first string names the setting the board toggles; the last two are the text ids
			// for its on and off sides.
			AddOnOffMenuBoard("vibrate", IconType.VibrationOn, IconType.VibrationOff, "VibrationOn", "VibrationOff");
		}
		AddOnOffMenuBoard("sound", IconType.SoundOn, IconType.SoundOff, "SoundOn", "SoundOff");
		if (!Application.isWebPlayer) {
			AddOnOffMenuBoard("music", IconType.MusicOn, IconType.MusicOff, "MusicOn", "MusicOff");
			AddOnOffMenuBoard("isRightHanded", IconType.RightHanded, IconType.LeftHanded, "RightHanded", "LeftHanded");
		}
		AddCommandMenuBoard(IconType.Play, Command.Resume);
	}
	
	void FixedUpdate() {
		MenuFixedUpdate();
	}
	
	void Update() {
		MenuUpdate();
	}
	
	#endregion	
}
