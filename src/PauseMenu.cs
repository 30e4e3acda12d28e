/*
 * Builds the pause menu in Awake as a title board, then Restart and Main Menu commands, a Quit
 * command only on Android, and finally Resume. FixedUpdate and Update forward to the base menu
 * loop.
 */
using UnityEngine;

public class PauseMenu : Menu {
	
	#region AppDelegate methods
	
	private void Awake() {
		MenuAwake();
		
		name = "Pause Menu";
		
		AddStaticMenuBoard(IconType.None, "Pause", Size.Small);
		
		AddCommandMenuBoard(IconType.Restart, Command.Restart);
		AddCommandMenuBoard(IconType.Menu, Command.MainMenu);
		
		if (Application.platform == RuntimePlatform.Android) {
			AddCommandMenuBoard(IconType.Quit, Command.Quit);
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
