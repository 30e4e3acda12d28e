using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen GUI of a level, found by Singletons under the object name GUIManager. It tells the
/// scripts whether to read the mouse or touches, freezes and unfreezes the controls (BowControls
/// listens to onGuiManagerEvent), shows and hides the in-play GUI, draws messages with GUI.Label
/// and turns the tutorial graphics on and off.
/// </summary>
/// <remarks>
/// Children: "ExitButton" (a GUITexture, inactive at start) belongs to DeploymentMap, which shows
/// and fades it itself. An optional "TutorialGraphics" is shown by ShowGraphics. The GUIElements
/// of any other child are the in-play GUI that HideGUI hides.
/// </remarks>
public class GUIManager : MonoBehaviour
{
	public enum NotificationMode
	{
		/// <summary>
		/// The message fades in, and fades out at the end of its duration.
		/// </summary>
		Fade
	}

	public enum GUIManagerEvent
	{
		FreezeControls,
		UnfreezeControls
	}

	public delegate void GUIManagerEventHandler(GUIManagerEvent gmEvent);
	public event GUIManagerEventHandler onGuiManagerEvent;

	private const float kMessageFadeDuration = 0.5f;

	/// <summary>
	/// Whether the bow camera zooms in while the bow and then the arrow are drawn.
	/// </summary>
	public bool useFOVChange = true;

	private GameObject tutorialGraphics;
	private List<GUIElement> guiElements = new List<GUIElement>();
	private string message;
	private float messageDuration;
	private float messageTime;
	private NotificationMode messageMode;

	/// <summary>
	/// The mouse stands in for touches everywhere but on Android, which uses the touch screen.
	/// </summary>
	public bool useEditorControls
	{
		get { return Application.platform != RuntimePlatform.Android; }
	}

	public bool areControlsFrozen { get; private set; }

	void Awake()
	{
		Transform graphicsTransform = transform.Find("TutorialGraphics");
		if (graphicsTransform != null)
		{
			tutorialGraphics = graphicsTransform.gameObject;
			tutorialGraphics.SetActive(false);
		}

		foreach (Transform child in transform)
		{
			if (child.name == "ExitButton" || child.name == "TutorialGraphics")
			{
				continue;
			}
			GUIElement guiElement = child.GetComponent<GUIElement>();
			if (guiElement != null)
			{
				guiElements.Add(guiElement);
			}
		}
	}

	/// <summary>
	/// Raises FreezeControls, so input stops reaching the bow, for example while a menu is up.
	/// </summary>
	public void FreezeControls()
	{
		areControlsFrozen = true;
		SendGUIManagerEvent(GUIManagerEvent.FreezeControls);
	}

	public void UnfreezeControls()
	{
		areControlsFrozen = false;
		SendGUIManagerEvent(GUIManagerEvent.UnfreezeControls);
	}

	private void SendGUIManagerEvent(GUIManagerEvent gmEvent)
	{
		if (onGuiManagerEvent != null)
		{
			onGuiManagerEvent(gmEvent);
		}
	}

	public void ShowGUI()
	{
		SetGUIElementsEnabled(true);
	}

	/// <summary>
	/// Hides the in-play GUI, for example while the bow is drawn. Messages stay up.
	/// </summary>
	public void HideGUI()
	{
		SetGUIElementsEnabled(false);
	}

	private void SetGUIElementsEnabled(bool isEnabled)
	{
		foreach (GUIElement guiElement in guiElements)
		{
			if (guiElement != null)
			{
				guiElement.enabled = isEnabled;
			}
		}
	}

	/// <summary>
	/// Shows the text until ClearMessage, or for duration seconds if that is above 0. A new message
	/// replaces the current one.
	/// </summary>
	public void ShowMessage(string text, float duration, NotificationMode mode)
	{
		message = text;
		messageDuration = duration;
		messageMode = mode;
		messageTime = 0;
	}

	public void ClearMessage()
	{
		message = null;
	}

	public void ShowGraphics()
	{
		if (tutorialGraphics != null)
		{
			tutorialGraphics.SetActive(true);
		}
	}

	public void HideGraphics()
	{
		if (tutorialGraphics != null)
		{
			tutorialGraphics.SetActive(false);
		}
	}

	void Update()
	{
		if (message == null)
		{
			return;
		}

		messageTime += Time.deltaTime;
		if (messageDuration > 0 && messageTime >= messageDuration)
		{
			ClearMessage();
		}
	}

	void OnGUI()
	{
		if (message == null)
		{
			return;
		}

		float alpha = 1;
		if (messageMode == NotificationMode.Fade)
		{
			alpha = Mathf.Clamp01(messageTime / kMessageFadeDuration);
			if (messageDuration > 0)
			{
				alpha = Mathf.Min(alpha, Mathf.Clamp01((messageDuration - messageTime) / kMessageFadeDuration));
			}
		}

		// Two lines of text, centred across the top of the screen.
		GUI.color = new Color(1, 1, 1, alpha);
		GUI.Label(new Rect(Screen.width * 0.5f - 200, Screen.height * 0.1f, 400, 50), message);
		GUI.color = Color.white;
	}
}
