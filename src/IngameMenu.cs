/*
 * Runs the in-game menu panel that slides in from a hidden position, shows scores and the
 * multiplayer turn slider, and hands control to a pause or settings menu. A touch on one of its
 * two buttons records that child menu, presses the button and slides the panel out with controls
 * frozen; when the slide-out completes, the panel is deactivated and the child is shown with this
 * object as its parent. When the child finishes, Show restores the camera view and slides the
 * panel back in. Only when that slide completes does the state become Shown and controls unfreeze.
 * A slider move requested while the panel is inactive is stored and applied by Enable.
 */
using UnityEngine;
using System.Collections.Generic;

public class IngameMenu : MonoBehaviour , IMenuParent
{
	/// <summary>
	/// Shown is set only when a slide-in tween completes. Update ignores the Escape key in every
	/// other state, and Hide ignores repeat calls while Hidden or SlidingOut.
	/// </summary>
	enum State
	{
		SlidingIn = 0,
		SlidingOut,
		Shown,
		Hidden
	}
	
	 // in seconds
	public float kSlideInDuration = 1.0f;
	public float kSlideOutDuration = 0.5f;
	
	// in virtual units
	public float kShownOffset = 2;
	
	// in seconds
	public float kButtonAnimDuration = 0.2f;
	/// <summary>
	/// Scaled by 0.01 and subtracted from the button's local z, so 7.5 pushes a pressed button back
	/// by 0.075.
	/// </summary>
	public float kPressedOffset = 7.5f; // in degrees
    /// <summary>
    /// Vertical distance between the inner frame's upper and lower edges, measured in Awake.
    /// Divided by the player count, it gives the height of each player's band.
    /// </summary>
    private float kInnerBoardHeight;

    private Transform menuSliderTransform;
    private Transform settingsButtonTransform;
    private Transform pauseButtonTransform;
    private List<GameObject> arrowIcons = new List<GameObject>();
    private List<GameObject> horizontalDividers = new List<GameObject>();

    private Vector3 originalSettingsButtonPos;
    private Vector3 originalPauseButtonPos;
    public Color colorPlayer1 = Color.white;
    public Color colorPlayer2 = Color.blue;
    public Color colorPlayer3 = Color.green;
    public Color colorPlayer4 = Color.red;
    private Color originalCurrentScoreColor;
    
    private GameObject multiPlayerSlider;
    private GameObject sliderTopArrow;
    private GameObject sliderMidArrow;
    private GameObject sliderBottomArrow;
    
    private Vector3 originalMultiplayerPos;
    private Vector3 originalHorizontalDividerLocalPos;
    
    private int numPlayers;
    private Camera menuCamera;
    private Transform transform;
	private Menu childMenu;
	private SettingsMenu settingsMenu;
	private PauseMenu pauseMenu;
	private QuitYesNoMenu quitMenu;
	
	/// <summary>
	/// The slider's local position as placed in the scene. The shown position is this plus
	/// kShownOffset along the slider's up axis.
	/// </summary>
	private Vector3 hiddenPosition;
	private SoundSource buttonPressSound, sliderMoveSound, slideInSound, slideOutSound;
	
	private State state = State.Hidden;
	
	// -1 while no fingerId is assigned to this menu
	private int fingerId = -1;
    /// <summary>
    /// Index the multiplayer slider sits at or is tweening to, or -1 after SetNumPlayers so that
    /// the next move is never skipped as a repeat.
    /// </summary>
    private int multiPlayerIndex = -1;
    /// <summary>
    /// Index last requested by ShowMultiplayerSlider, kept so Enable can move the slider there if
    /// the request arrived while the panel was inactive.
    /// </summary>
    private int switchToMultiPlayerIndex = -1;

    private int allyScore = 0;
    private int opponentScore = 0;
    private TextMesh currentScoreText;
    private Vector3 originalMultiplayerScoreTextPos;
    private List<GameObject> multiPlayerScoreTexts = new List<GameObject>();
    private int[] multiplayerScores = new int[4];


    public void AddToAllyScore(int score)
    {
        allyScore += score;
        UpdateScores();
    }

	public void AddToOpponentScore(int score)
	{
		opponentScore += score;
		UpdateScores();
	}


	void Awake()
	{
        transform = base.transform;
        menuSliderTransform = transform.Find("MenuSlider");
        Transform displayTransform = menuSliderTransform.Find("InGameMenuDisplay");
        Transform boardTransform = displayTransform.Find("MainFrame");
        menuCamera = transform.Find("CameraPivot/Camera").camera;

        // The panel starts hidden, so its starting position defines where Hide slides it back to.
        hiddenPosition = menuSliderTransform.localPosition;
        kInnerBoardHeight = boardTransform.Find("InnerFrameUpperEdge").localPosition.y - boardTransform.Find("InnerFrameLowerEdge").localPosition.y;

		// Each child menu is created once, parked far below the scene and deactivated until
		// OnSlidOut shows it.
		GameObject settingsMenuPrefab = Resources.Load("Menus/SettingsMenu") as GameObject;
		settingsMenu = (Instantiate(settingsMenuPrefab, -200*Vector3.up, Quaternion.identity) as GameObject).GetComponent<SettingsMenu>();
		settingsMenu.gameObject.SetActive(false);
		
		GameObject pauseMenuPrefab = Resources.Load("Menus/PauseMenu") as GameObject;
		pauseMenu = (Instantiate(pauseMenuPrefab, -300*Vector3.up, Quaternion.identity) as GameObject).GetComponent<PauseMenu>();
		pauseMenu.gameObject.SetActive(false);

        GameObject quitMenuPrefab = Resources.Load("Menus/QuitYesNoMenu") as GameObject;
        quitMenu = (Instantiate(quitMenuPrefab, -300 * Vector3.up, Quaternion.identity) as GameObject).GetComponent<QuitYesNoMenu>();
        quitMenu.gameObject.SetActive(false);

        settingsButtonTransform = displayTransform.Find("SettingsButton");
		pauseButtonTransform = displayTransform.Find("PauseButton");

		currentScoreText = boardTransform.Find("CurrentScoreText").GetComponent<TextMesh>();
		originalCurrentScoreColor = currentScoreText.color;

		originalSettingsButtonPos = settingsButtonTransform.localPosition;
		originalPauseButtonPos = pauseButtonTransform.localPosition;

        Transform menuSounds = menuSliderTransform.Find("MenuSounds");
        buttonPressSound = menuSounds.Find("ButtonPress").GetComponent<SoundSource>();
        sliderMoveSound = menuSounds.Find("SliderMove").GetComponent<SoundSource>();
        slideInSound = menuSounds.Find("SlideIn").GetComponent<SoundSource>();
        slideOutSound = menuSounds.Find("SlideOut").GetComponent<SoundSource>();

        GameObject originalArrowIcon = boardTransform.Find("SinglePlayerArrow").gameObject;
        originalArrowIcon.SetActive(false);
        arrowIcons.Add(originalArrowIcon);

        // Create nine arrows of various shifts
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                // skip first one since it already exists
                if (i == 0 && j == 0) continue;

                GameObject arrowClone = Instantiate(originalArrowIcon) as GameObject;
                arrowIcons.Add(arrowClone);
                arrowClone.transform.parent = boardTransform;
                // Clone (i, j) is shifted 0.27 left per column j and 0.27 down per row i; for
                // example, i = 1 and j = 2 gives an offset of (-0.54, -0.27). The list is filled
                // row by row, so ShowSinglePlayerArrowIcons(4) shows the first row plus the first
                // arrow of the second row.
                arrowClone.transform.localPosition = originalArrowIcon.transform.localPosition - 0.27f * (Vector3.right * j + Vector3.up * i);
                arrowClone.transform.localRotation = originalArrowIcon.transform.localRotation;
                arrowClone.SetActive(false);
            }
        }

        multiPlayerSlider       = boardTransform.Find("MultiplayerSlider").gameObject;
        Transform multiPlayerSliderTransform = multiPlayerSlider.transform;
        originalMultiplayerPos  = multiPlayerSlider.transform.localPosition;
        multiPlayerSlider.SetActive(false);

        sliderTopArrow  = multiPlayerSliderTransform.Find("TopArrow").gameObject;
        sliderMidArrow  = multiPlayerSliderTransform.Find("MidArrow").gameObject;
        sliderBottomArrow = multiPlayerSliderTransform.Find("BottomArrow").gameObject;

        var originalHorizontalDivider = boardTransform.Find("HorizontalDivider").gameObject;
        originalHorizontalDividerLocalPos = originalHorizontalDivider.transform.localPosition;
        originalHorizontalDivider.SetActive(false);
        horizontalDividers.Add(originalHorizontalDivider);
        // Together with the original, this makes three dividers, enough to split the board into at
        // most four bands.
        for (int i = 0; i < 2; i++)
        {
            GameObject dividerClone = Instantiate(originalHorizontalDivider) as GameObject;
            dividerClone.transform.parent = boardTransform;
            dividerClone.transform.localRotation = originalHorizontalDivider.transform.localRotation;
            horizontalDividers.Add(dividerClone);
            dividerClone.SetActive(false);
        }
        var originalMultiplayerScoreText = boardTransform.Find("MultiScoreText").gameObject;
        multiPlayerScoreTexts.Add(originalMultiplayerScoreText);
        originalMultiplayerScoreTextPos = originalMultiplayerScoreText.transform.localPosition;
        for (int i = 0; i < 3; i++)
        {
            var textClone = Instantiate(originalMultiplayerScoreText) as GameObject;
            textClone.transform.parent = boardTransform;
            textClone.transform.localRotation = originalMultiplayerScoreText.transform.localRotation;
            multiPlayerScoreTexts.Add(textClone);
            textClone.SetActive(false);
        }
            // Player colours are read once here, so changes to the public colour fields after
            // Awake do not reach these texts.
            multiPlayerScoreTexts[0].GetComponent<TextMesh>().color = colorPlayer1;
                                multiPlayerScoreTexts[1].GetComponent<TextMesh>().color = colorPlayer2;
                                                 multiPlayerScoreTexts[2].GetComponent<TextMesh>().color = colorPlayer3;
                                                                                    multiPlayerScoreTexts[3].GetComponent<TextMesh>().color = colorPlayer4;
        // numPlayers is still 0 here, so only the current score text is written.
        UpdateScores();
	}
	
    		
	public void Disable()
	{
		// reset position
		Go.killAllTweensWithTarget(menuSliderTransform);
        // Leaves the panel at its fully shown position, so a later Enable without a slide shows it
        // in place.
        menuSliderTransform.localPosition = hiddenPosition + kShownOffset * menuSliderTransform.up;
	
		gameObject.SetActive(false);
	}
	
	public void Enable()
	{
		Go.killAllTweensWithTarget(menuSliderTransform);
		gameObject.SetActive(true);

        // ShowMultiplayerSlider only moves the slider while the panel is active, so a switch
        // requested while disabled is applied here.
        if (multiPlayerIndex != switchToMultiPlayerIndex && numPlayers > 1)
            MoveSliderTo(switchToMultiPlayerIndex);
	}
	
	void Hide()
	{
		if (state == State.Hidden || state == State.SlidingOut)
			return;
		
		// Controls stay frozen through the child menu and are unfrozen only by OnSlidIn, after the
		// panel returns.
		Singletons.guiManager.FreezeControls();
		Singletons.guiManager.HideGUI();
		
		// Stops a running slide-in, so its OnSlidIn does not unfreeze the controls under the child
		// menu.
		Go.killAllTweensWithTarget(menuSliderTransform);
		Go.to(menuSliderTransform, kSlideOutDuration, new GoTweenConfig().localPosition(hiddenPosition, false).setEaseType(GoEaseType.SineIn).onComplete(t => { OnSlidOut(); }));
		state = State.SlidingOut;
		
		slideOutSound.Play();
	}
	
    public void HideMultiplayerSlider()
    {
        multiPlayerSlider.SetActive(false);
    }


    private void MoveSliderTo(int playerIndex)
    {
        // Moving to the current index is skipped, so the move sound does not replay.
        if (multiPlayerIndex == playerIndex) return;

        Go.killAllTweensWithTarget(multiPlayerSlider.transform);

        float localSpaceOffset = kInnerBoardHeight/numPlayers;

        // The target is the middle of the player's band. For example, a board height of 6 with 3
        // players gives bands of 2, so index 1 lands 1.5 × 2 = 3 units below the original
        // position.
        Vector3 wayPoint = originalMultiplayerPos - Vector3.up * (0.5f + playerIndex) * localSpaceOffset;
        Go.to(multiPlayerSlider.transform, 0.9f, new GoTweenConfig().localPosition(wayPoint, false));

        // The sound plays only when its object is active, which is not the case when this is
        // called while the panel is inactive.
        if (sliderMoveSound.gameObject.activeInHierarchy)
            sliderMoveSound.Play();
        multiPlayerIndex = playerIndex;
    }

	public void OnChildMenuFinished(Menu.Command chosenCommand)
	{
		// Detaching the child stops it from reporting to this menu again. Show then restores the
		// camera and slides the panel back in.
		childMenu.menuParent = null;
		childMenu = null;
		Show();
	}
	
	public void OnChildMenuQuit()
	{
		// Unlike OnChildMenuFinished, the panel is not shown again and stays disabled.
		childMenu.menuParent = null;
        childMenu = null;
    }

	void OnPauseButtonPressed()
	{
		// The child has to be set before Hide, because OnSlidOut shows whichever child is stored
		// when the slide-out completes.
		childMenu = pauseMenu;
		Vector3 pressedButtonPos = originalPauseButtonPos + new Vector3(0, 0, 0.01f*-kPressedOffset);
		Go.killAllTweensWithTarget(pauseButtonTransform);
		Go.to (pauseButtonTransform, kButtonAnimDuration, new GoTweenConfig().localPosition(pressedButtonPos, false));
		Hide();
	}
	
	void OnSettingsButtonPressed()
	{
		childMenu = settingsMenu;
		Vector3 pressedButtonPos = originalSettingsButtonPos + new Vector3(0, 0, 0.01f*-kPressedOffset);
		Go.killAllTweensWithTarget(settingsButtonTransform);
		Go.to(settingsButtonTransform, kButtonAnimDuration, new GoTweenConfig().localPosition(pressedButtonPos, false));
		Hide();
	}
	
	void OnSlidIn()
	{
		state = State.Shown;
		Singletons.guiManager.UnfreezeControls();
		Singletons.guiManager.ShowGUI();
	}
	
	void OnSlidOut()
	{
		Disable();
		
		// Setting the parent makes the child report back through OnChildMenuFinished or
		// OnChildMenuQuit.
		childMenu.menuParent = this;
		childMenu.Show();
	
		// reset menu button positions
		Go.killAllTweensWithTarget(pauseButtonTransform);
		Go.killAllTweensWithTarget(settingsButtonTransform);
		pauseButtonTransform.localPosition = originalPauseButtonPos;
		settingsButtonTransform.localPosition = originalSettingsButtonPos;
	}


    public bool ProcessTouchBegan(int fingerId, Vector2 touchPosition)
    {
        // Touches are handled only while fingerId is -1.
        if (this.fingerId != -1)
            return false;

        var mousePosition = new Vector3(touchPosition.x, touchPosition.y);
        var ray = menuCamera.ScreenPointToRay(mousePosition);
        RaycastHit hit;
        // Casts up to 20 units from the menu camera against the Menu layer only. Any hit consumes
        // the touch and returns true, even when the collider is neither button.
        if (Physics.Raycast(ray, out hit, 20, Layers.Mask(Layers.Layer.Menu)))
        {
            buttonPressSound.Play();

            if (hit.collider.transform == pauseButtonTransform)
                OnPauseButtonPressed();
            else if (hit.collider.transform == settingsButtonTransform)
                OnSettingsButtonPressed();
            else
                Debug.LogError("Unknown component pressed in ingame menu: " + hit.collider.name);
            return true;
        }
        return false;
    }

    public void ResetCurrentPlayerScore()
    {
        // Leaves the multiplayer scores untouched. ResetScores also clears those.
        allyScore = opponentScore = 0;
        UpdateScores();
    }

    public void ResetScores()
    {
        allyScore = opponentScore = 0;
        for (int i = 0; i < 4; ++i) multiplayerScores[i] = 0;
        UpdateScores();
    }

    public void SetMultiplayerScore(int playerIndex, int score)
    {
        // playerIndex must be 0 to 3; any other value throws IndexOutOfRangeException on the fixed
        // four-entry array.
        multiplayerScores[playerIndex] = score;
        UpdateScores();
    }


    /// <summary>
    /// Expects 1 to 4 players, since there are three dividers and four multiplayer texts; a larger
    /// count indexes past the divider list.
    /// </summary>
    public void SetNumPlayers(int numPlayers)
    {
        currentScoreText.color = originalCurrentScoreColor;
        multiPlayerIndex = -1;
        this.numPlayers = numPlayers;
        float localSpaceOffset = kInnerBoardHeight/numPlayers;

        for (int i = 0; i < 3; i++)
        {
            // With n players, n - 1 dividers are active. For example, 3 players place dividers 0
            // and 1 at one and two band heights below the original divider.
            horizontalDividers[i].SetActive(i < numPlayers - 1);
        }
        for (int i = 0; i < numPlayers - 1; i++)
        {
            horizontalDividers[i].transform.localPosition = originalHorizontalDividerLocalPos - Vector3.up * (i + 1) * localSpaceOffset;
        }

        for (int i = 0; i < 4; i++)
        {
            // Multiplayer texts appear only with two or more players, one per player.
            multiPlayerScoreTexts[i].SetActive(numPlayers > 1 && i < numPlayers);
        }
        float characterSize = multiPlayerScoreTexts[0].GetComponent<TextMesh>().characterSize;
        // Two players get 1.8 and three get 1.5. Any other count keeps the size already on the
        // first text, which may be one set by an earlier call.
        if (numPlayers == 2) characterSize = 1.8f;
        else if (numPlayers == 3) characterSize = 1.5f;

        if (numPlayers > 1)
        {
            for (int i = 0; i < numPlayers; i++)
            {
                // Each text is centred in its band at (i + 0.5) band heights below the original
                // text.
                multiPlayerScoreTexts[i].transform.localPosition = originalMultiplayerScoreTextPos - Vector3.up * (i + 0.5f) * localSpaceOffset;
                multiPlayerScoreTexts[i].GetComponent<TextMesh>().characterSize = characterSize;
            }
        }
    }
    void SlideIn()
    {
        // Resets the panel to hidden first, so the slide always starts from the hidden position
        // even after Disable has left it at the shown position.
        menuSliderTransform.localPosition = hiddenPosition;
        Enable();

        Go.killAllTweensWithTarget(menuSliderTransform);
        Go.to(menuSliderTransform, kSlideInDuration, new GoTweenConfig().localPosition(hiddenPosition + kShownOffset*menuSliderTransform.up, false).setEaseType(GoEaseType.SineOut).onComplete(t => { OnSlidIn(); }));
        state = State.SlidingIn;

        slideInSound.Play();
    }


    public void Show()
    {
        // The slide-in waits for the camera view to be restored and starts only from that
        // callback.
        Singletons.overviewCameraScript.playerPositionScript.RestoreView(() =>
        {
            SlideIn();
        });
    }

    public void ShowMultiplayerSlider(int playerIndex, int numArrows)
    {
        switchToMultiPlayerIndex = playerIndex;
        multiPlayerSlider.SetActive(true);

        // The current score text takes on the active player's colour until SetNumPlayers restores
        // the original colour.
        currentScoreText.color = multiPlayerScoreTexts[playerIndex].GetComponent<TextMesh>().color;

        if (gameObject.activeInHierarchy && multiPlayerIndex != playerIndex)
            MoveSliderTo(playerIndex);

        // One arrow shows the middle arrow, two add the bottom arrow, and three show all; 0 or
        // less hides them all.
        sliderTopArrow.SetActive(numArrows == 3);
        sliderMidArrow.SetActive(numArrows >= 1);
        sliderBottomArrow.SetActive(numArrows >= 2);
    }

    public void ShowSinglePlayerArrowIcons(int numArrows)
    {
        for (int i = 0; i < 9; i++)
        {
            // Counts above nine show all icons, and 0 or less hides all of them.
            arrowIcons[i].SetActive(i < numArrows);
        }
    }

	void Update()
	{
		if (state != State.Shown)
			return;

        if (Application.isEditor || Application.platform == RuntimePlatform.Android)
        {
            // Escape acts as the pause button. Because pausing moves the state to SlidingOut,
            // holding the key triggers it only once.
            if (Input.GetKey(KeyCode.Escape))
                OnPauseButtonPressed();
        }
	}

    void UpdateScores()
    {
        // Only the ally score is displayed in the current score text.
        currentScoreText.text = string.Format("{0}", allyScore);

        // Multiplayer texts are written only for the active player count, so their entries beyond
        // numPlayers keep their last text.
        if (numPlayers > 1)
        {
            for (int i = 0; i < numPlayers; ++i)
            {
                TextMesh multiPlayerScoreText = multiPlayerScoreTexts[i].GetComponent<TextMesh>();
                multiPlayerScoreText.text = multiplayerScores[i].ToString();
            }
        }
    }
}
