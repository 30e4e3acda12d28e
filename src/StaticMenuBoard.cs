/*
 * A menu board with fixed content that reports kYAditionalHeight more than the base height.
 * Initialize takes the Panel child as the board and parents itself to the menu's slider.
 */
using UnityEngine;

public class StaticMenuBoard : MenuBoard {
	
	/// <summary>
	/// Public, so each instance can set its own extra height; the default adds 0.05 to the base
	/// height.
	/// </summary>
	public float kYAditionalHeight = 0.05f;
	
	#region Simple accessors
	
	public override float GetHeight() {
		return base.GetHeight() + kYAditionalHeight;
	}
	
	#endregion
	
	public override void Initialize(Menu parentMenu, GameObject iconPrefab, string textId) {
		base.Initialize(parentMenu, iconPrefab, textId);
		
		boardGO = transform.Find("Panel").gameObject;
		
		// associate with the parent
		transform.parent = parentMenu.menuSliderTransform;
	}
}
