/*
 * Asks for confirmation before quitting, with a question board and Quit and Back commands. Escape
 * is handled differently from the base menu.
 */
using UnityEngine;

public class QuitYesNoMenu : Menu {
	#region AppDelegate methods
	
	private void Awake() {
		MenuAwake();
		
		name = "Quit yes/no Menu";
		
		AddStaticMenuBoard(IconType.Question, "Quit?", Size.Medium);
		AddCommandMenuBoard(IconType.Quit, Command.Quit);
		AddCommandMenuBoard(IconType.Restart, Command.Back);
	}
	
	void FixedUpdate() {
		MenuFixedUpdate();
	}
	
	/// <summary>
	/// Only while shown, and only in the editor or on Android: holding Escape picks Back and hides
	/// the menu, so the Escape key never confirms the quit.
	/// </summary>
	protected override void CheckEscapeKey() {
		if (state == State.Shown) {
			if (Application.isEditor || Application.platform == RuntimePlatform.Android) {
				if (Input.GetKey(KeyCode.Escape)) {
					chosenCommand = Command.Back; // escaping goes back instead of quitting
					Hide();
				}
			}
		}
	}
	
	void Update() {
		MenuUpdate();
	}
	
	#endregion	
}
