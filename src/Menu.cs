/*
 * Drives a 3D menu that slides up in front of the game camera on a physics-moved slider, lays out
 * its boards, routes touches to them and acts on the command the player picks. Show turns the
 * player's view to centre, then SlideIn hangs the main camera under the menu camera and tweens
 * menuPosition up while command boards flap in. The state becomes Shown once the slide has ended
 * and every pending board has reported in. Hide centres the parallax view, SlideOut tweens
 * menuPosition back to 0, and Finish runs a frame later to restore the camera and dispatch
 * chosenCommand. Subclasses add their boards in Awake and drive the base by calling MenuAwake,
 * MenuUpdate and MenuFixedUpdate from Unity's callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Object=UnityEngine.Object;

public class Menu : MonoBehaviour, IMenuParent
{
    /// <summary>
    /// Raised on every menuPosition change, with isSlidingIn true only while the state is
    /// SlidingIn, so listeners also see the values going down during the slide-out.
    /// </summary>
    public delegate void MenuSlidingHandler(float menuPosition, bool isSlidingIn);
    protected enum Size { Small, Medium, Large }
    /// <summary>
    /// Normal cycle: Hidden, then RotatingCamera (Show), SlidingIn, Shown, then RotatingCamera
    /// (Hide), SlidingOut, and back to Hidden in Finish.
    /// </summary>
    protected enum State { RotatingCamera, SlidingIn, SlidingOut, Shown, Hidden }

    public event MenuSlidingHandler OnMenuSlidingEvent = null;

    public enum Command { None, Restart, PlayAgain, MainMenu, Ok, Resume, LeftHanded, RightHanded, Back, ShowQuitYesNo, Quit }
    public enum IconType { None, VibrationOn, VibrationOff, Question, Exclamation, SoundOn, SoundOff, MusicOn, MusicOff, RightHanded, LeftHanded, Menu, Cog, Ok, Play, Restart, Quit }

    /// <summary>
    /// Gap added after every board in DoLayout, in the same units as the board heights.
    /// </summary>
    private const float kYSpacing = 0.1f;

    /// <summary>
    /// Command boards flap in one after another: the first after this many seconds, each next one
    /// kCommandBoardShowtimeDifference later, each jittered by up to half of kCommandBoardShowtimeRandom either way.
    /// </summary>
    private const float kCommandBoardFirstDelay = 0.575f;
    /// <summary>
    /// With these values the third command board is due at 0.775 s and lands anywhere from 0.675 to
    /// 0.875 s, since Random.value - 0.5 spans -0.5 to 0.5.
    /// </summary>
    private const float kCommandBoardShowtimeRandom = 0.2f;
    private const float kCommandBoardShowtimeDifference = 0.1f;
    
    private bool _isInteractionAllowed;
    public IMenuParent menuParent { get; set; }
    private List<StaticMenuBoard> staticBoards = new List<StaticMenuBoard>();
    private List<VideoMenuBoard> videoBoards = new List<VideoMenuBoard>();
    private List<CommandMenuBoard> commandBoards = new List<CommandMenuBoard>();
    private List<OnOffMenuBoard> onOffBoards = new List<OnOffMenuBoard>();
    /// <summary>
    /// Command boards still flapping in; refilled in SlideIn and drained by
    /// OnCommandBoardFlappedIn, and the menu only reaches Shown once it is empty.
    /// </summary>
    private List<CommandMenuBoard> pendingCommandBoards = new List<CommandMenuBoard>();
    public Transform leftPoleTransform { get; private set; }
    public Transform rightPoleTransform { get; private set; }
    public Transform menuSliderTransform { get; private set; }
    public Transform middlePoleTransform { get; private set; }

    protected State state = State.Hidden;

    /// <summary>
    /// Saved in SlideIn and put back in Finish, because SlideIn reparents the main camera under the
    /// menu camera.
    /// </summary>
    private Transform cameraOriginalParent;

    /// <summary>
    /// Target of the slide-in tween, set in MenuAwake; a menuPosition of 0 is the hidden position.
    /// </summary>
    protected float shownOffset;
    /// <summary>
    /// Reset to None in each SlideIn, written by OnOptionChosen and acted on by Finish.
    /// </summary>
    protected Command chosenCommand;
    protected Menu childMenu = null;
    /// <summary>
    /// Set only when Finish spawns the quit confirmation, so that the child callbacks destroy that
    /// child and clear the flag again.
    /// </summary>
    protected bool destroyChildMenuOnFinish = false;

    public float kSlideInDuration = 1.0f;
    public float kSlideOutDuration = 0.5f;
    
    /// <summary>
    /// Written into the menu camera's local z in MenuAwake.
    /// </summary>
    public float cameraOffset = 3.441124f;

    /// <summary>
    /// Icon prefabs by type, filled lazily by GetIconPrefab.
    /// </summary>
    private Dictionary<IconType, GameObject> iconPrefabs = new Dictionary<IconType, GameObject>();
    private float maxMenuOffset;
	
    /// <summary>
    /// Cleared in SlideIn; whichever of the menuPosition setter or OnSlidIn sees it clear first
    /// plays the hit-top sound and enables interaction, so that happens once per slide-in.
    /// </summary>
    private bool hasPlayedHitTopSound = false;

    private MouseLookiPhone mouseLookiPhone;

    public bool isInteractionAllowed
    { 
        get {
            return _isInteractionAllowed; }
        // Any change drops the tracked finger, so the next touch starts fresh.
        set {
            _isInteractionAllowed = value;
            fingerId = -1;
        }
    }

    private CenteredLookController parallaxController;
    private ConnectionGUI networkManager;
    /// <summary>
    /// The pole's Y scale captured in MenuAwake before DoLayout rescales it, so repeated layouts
    /// scale from the original value instead of compounding.
    /// </summary>
    private float middlePoleScaleY;

    /// <summary>
    /// Cached from base.transform in MenuAwake; everything below uses it, so MenuAwake must run
    /// before any other member.
    /// </summary>
    private Transform transform;
    /// <summary>
    /// The slider's local position at Awake; menuPosition is measured upward from it.
    /// </summary>
    private Vector3 hiddenPosition;

    private float _menuPosition;

    /// <summary>
    /// Animated by name through Go's floatProp("menuPosition"), so renaming it breaks the slide
    /// tweens.
    /// </summary>
    public float menuPosition { 
        get { return _menuPosition; }
        set {
            _menuPosition = value;
            // maxSliderOffset starts at negative infinity in each SlideIn and tracks the rising
            // value. BackOut overshoots and comes back, so the first value below the running
            // maximum marks the top: for 4.0, 4.5, 4.4 the sound plays and interaction turns on at
            // 4.4.
            if (_menuPosition < maxSliderOffset && !hasPlayedHitTopSound)
            {
                hitTopSound.Play();
                hasPlayedHitTopSound = true;
                isInteractionAllowed = true;
            }
            else
            {
                maxSliderOffset = Mathf.Max(maxSliderOffset, _menuPosition);
            }

            if (OnMenuSlidingEvent != null) {
                OnMenuSlidingEvent(_menuPosition, state == State.SlidingIn);
            }
        }
    }

    private float maxSliderOffset;
    /// <summary>
    /// Set by each Add*MenuBoard call and cleared by DoLayout, which runs at the next SlideIn.
    /// </summary>
    private bool needsLayout = false;
    private Camera menuCamera;
    /// <summary>
    /// Shared by every menu instance and loaded once, by whichever MenuAwake finds them still null.
    /// </summary>
    private static GameObject sMenuPrefab = null;
    private static GameObject sCommandBoardPrefab = null;
    private static GameObject sOnOffBoardPrefab = null;
    private static GameObject sStaticBoardSmallPrefab = null;
    private static GameObject sStaticBoardMediumPrefab = null;
    private static GameObject sStaticBoardLargePrefab = null;
    private static GameObject sVideoBoardPrefab = null;

    /// <summary>
    /// The board is spawned one unit below the slider with the slider's rotation; its final place
    /// comes from DoLayout, where command boards always go last, whatever the order of the Add
    /// calls.
    /// </summary>
    protected void AddCommandMenuBoard(IconType iconType, Command eCommand)
    {
        GameObject go = Instantiate(sCommandBoardPrefab, 
                menuSliderTransform.position - Vector3.up, 
                menuSliderTransform.rotation) as GameObject;
        var menuBoard = go.GetComponent<CommandMenuBoard>();
        menuBoard.Initialize(this, GetIconPrefab(iconType), eCommand);
        commandBoards.Add(menuBoard);
        needsLayout = true;
    }

    /// <summary>
    /// The setting name and both icon and text variants go to the board, which picks between them.
    /// </summary>
    protected void AddOnOffMenuBoard(string settingName, 
            IconType onIconType, IconType offIconType,
            string onText, string offText)
    {
        GameObject go = Instantiate(sOnOffBoardPrefab, 
                menuSliderTransform.position - Vector3.up, 
                menuSliderTransform.rotation) as GameObject;
        var menuBoard = go.GetComponent<OnOffMenuBoard>();
        menuBoard.Initialize(settingName, this, GetIconPrefab(onIconType), GetIconPrefab(offIconType), 
                onText, offText);
        onOffBoards.Add(menuBoard);
        needsLayout = true;
    }

    /// <summary>
    /// Size only picks which static prefab to clone; the board is returned so the caller can change
    /// its text later, as NextTurnMenu does.
    /// </summary>
    protected StaticMenuBoard AddStaticMenuBoard( IconType iconType, string text, Size size = Size.Small)
    {
        GameObject prefab = null;

        switch(size)
        {
            case Size.Small: prefab = sStaticBoardSmallPrefab; break;
            case Size.Medium: prefab = sStaticBoardMediumPrefab; break;
            case Size.Large: prefab = sStaticBoardLargePrefab; break;
        }

        GameObject go = Instantiate(prefab, 
                menuSliderTransform.position - Vector3.up, 
                menuSliderTransform.rotation) as GameObject;
        var menuBoard = go.GetComponent<StaticMenuBoard>();
        menuBoard.Initialize(this, GetIconPrefab(iconType), text);
        staticBoards.Add(menuBoard);
        needsLayout = true;
        return menuBoard;
    }
    
    protected VideoMenuBoard AddVideoMenuBoard(string video1Name, string video2Name, string video3Name, string video4Name)
    {
        GameObject go = Instantiate(sVideoBoardPrefab, 
                menuSliderTransform.position - Vector3.up, 
                menuSliderTransform.rotation) as GameObject;
        var menuBoard = go.GetComponent<VideoMenuBoard>();
        menuBoard.Initialize(this, video1Name, video2Name, video3Name, video4Name);
        videoBoards.Add(menuBoard);
        needsLayout = true;
        return menuBoard;
    }

    /// <summary>
    /// Stacks the groups downward in a fixed order (video, static, on/off, command), each board
    /// adding its height plus kYSpacing to y, with the index restarting at 0 for every group.
    /// Example: two static boards of height 0.5 starting at y = 0 get centres at -0.25 and -0.85,
    /// and y ends at 1.2.
    /// </summary>
    private void DoLayout()
    {
        if (!needsLayout)
        {
            return;
        }

        float y = 0;

        int i = 0;

        foreach (var videoBoard in videoBoards)
        {
            videoBoard.DoLayout(i, ref y);
            y += kYSpacing;
            i++;
        }

        i = 0;
        foreach (var staticBoard in staticBoards)
        {
            staticBoard.DoLayout(i, ref y);
            y += kYSpacing;
            i++;
        }

        i = 0;

        float middlePoleStartY = y;

        for (int j = 0; j < onOffBoards.Count; j++)
        {
            var onOffBoard = onOffBoards[j];
            onOffBoard.DoLayout(i, ref y, j == onOffBoards.Count - 1);
            y += kYSpacing;
            i++;
        }

        // The middle pole spans only the on/off group. For example, if the group runs from y = 1.0
        // to y = 1.6, the pole is centred at -1.3 plus the first on/off board's height and scaled
        // by 0.6 times its prefab Y scale.
        if (onOffBoards.Count > 0)
        {
            middlePoleTransform.gameObject.SetActive(true);
            float middlePoleEndY = y;
            middlePoleTransform.localPosition = new Vector3(0, -0.5f * (middlePoleStartY + middlePoleEndY) + onOffBoards[0].GetHeight(), leftPoleTransform.localPosition.z);
            var scale = middlePoleTransform.localScale;
            var height = Mathf.Abs(middlePoleEndY - middlePoleStartY);
            middlePoleTransform.localScale = new Vector3(scale.x, height * middlePoleScaleY, scale.z);
        }
        else if (middlePoleTransform != null)
        {
            middlePoleTransform.gameObject.SetActive(false);
        }

        i = 0;
        foreach (var menuBoard in commandBoards)
        {
            menuBoard.DoLayout(i, ref y);
            y += kYSpacing;
            i++;
        }

        needsLayout = false;
    }

    /// <summary>
    /// Walks from the hit collider up through its parents; the nearest MenuBoard wins, and null
    /// comes back once the root is passed without one.
    /// </summary>
    private MenuBoard FindMenuBoardParent(GameObject go)
    {
        var menuBoard = go.GetComponent<MenuBoard>();
        if (menuBoard)
        {
            return menuBoard;
        }
        if (go.transform.parent)
        {
            return FindMenuBoardParent(go.transform.parent.gameObject);
        }
        return null;
    }

    /// <summary>
    /// Kills this menu's tweens, marks it Hidden and restores the camera parent before acting on
    /// chosenCommand; None matches no case, so only that cleanup happens.
    /// </summary>
    protected virtual void Finish()
    {
        print("Menu " + name + " Finish, chosenCommand: " + chosenCommand);

        Go.killAllTweensWithTarget(this);
        state = State.Hidden;

        // Restore camera parent
        Camera.main.transform.parent = cameraOriginalParent;

        switch (chosenCommand)
        {
            // These commands just report back to the parent menu, if there is one.
            case Command.Ok:
            case Command.Resume:
            case Command.LeftHanded:
            case Command.RightHanded:
            case Command.Back:
            {
                if (menuParent != null)
                {
                    menuParent.OnChildMenuFinished(chosenCommand);
                }
            }
                break;
            // Leaves the game for the main menu first, then tells the parent, which only tidies up
            // and does not re-show itself.
            case Command.MainMenu:
            {
                Singletons.gameManager.OnQuitToMainMenu();
                Singletons.mainMenu.Show();
                if (menuParent != null)
                {
                    menuParent.OnChildMenuQuit();
                }
            }
                break;
            // The parent is told before the game restarts.
            case Command.Restart:
            case Command.PlayAgain:
            {
                print("Restarting");
                if (menuParent != null)
                {
                    menuParent.OnChildMenuFinished(chosenCommand);
                }
                Singletons.gameManager.Restart();
            }
                break;
            case Command.Quit:
            {
                Application.Quit();
            }
                break;
            case Command.ShowQuitYesNo:
            {
                // The confirmation is spawned far below the scene with this menu as its parent;
                // when it reports back, OnChildMenuFinished destroys it and shows this menu again.
                var prefab = Resources.Load("Menus/QuitYesNoMenu") as GameObject;
                var prefabInstance = (GameObject)Instantiate(prefab, Vector3.up * -300, Quaternion.identity);
                childMenu = prefabInstance.GetComponent<QuitYesNoMenu>();
                childMenu.menuParent = this;
                childMenu.Show();
                destroyChildMenuOnFinish = true;
            }
                break;
        }
    }

    /// <summary>
    /// Waits one frame so that Finish, which kills this menu's tweens, and the deactivation do not
    /// run inside the slide-out tween's completion callback.
    /// </summary>
    private IEnumerator FinishNextFrame()
    {
        yield return null;
        Finish();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the slider rigidbody to hiddenPosition raised by menuPosition, converted to world
    /// space through the slider's parent; for example, a hiddenPosition of (0, -5, 0) and a
    /// menuPosition of 2 target local (0, -3, 0).
    /// </summary>
    protected void MenuFixedUpdate() {
        menuRigidbody.MovePosition(menuSliderTransform.parent.TransformPoint(hiddenPosition + menuPosition * Vector3.up));
    }

    /// <summary>
    /// None yields no icon. Other types load "Menus/Icons/&lt;type&gt;Icon" once; the result is
    /// cached even when it is null, so a missing icon is not looked up again.
    /// </summary>
    private GameObject GetIconPrefab(IconType iconType)
    {
        if (iconType == IconType.None)
        {
            return null;
        }
        if (!iconPrefabs.ContainsKey(iconType))
        {
            var prefab = Resources.Load("Menus/Icons/" + iconType + "Icon") as GameObject;
            iconPrefabs[iconType] = prefab;
            return prefab;
        }
        return iconPrefabs[iconType];
    }

    /// <summary>
    /// Hook called from MenuUpdate only while Shown with interaction allowed.
    /// </summary>
    protected virtual void CheckEscapeKey() {}

    /// <summary>
    /// Repeated calls while hidden or sliding out are ignored. Interaction is turned off first so
    /// no further touch can pick a command, then the view recentres and OnCentered starts SlideOut.
    /// </summary>
    protected virtual void Hide()
    {
        if (state == State.Hidden || state == State.SlidingOut)
            return;

        Go.killAllTweensWithTarget(this);
        isInteractionAllowed = false;

        state = State.RotatingCamera;

        parallaxController.CenterView(OnCentered);
    }

    private MenuBoard touchedBoard;
    private int fingerId = -1;

    private Rigidbody menuRigidbody;
    private SoundSource slideInSound;
    private SoundSource slideOutSound;
    private SoundSource hitTopSound;

    /// <summary>
    /// Expects the children MenuSlider (with a rigidbody), MenuSlider/MenuSounds with SlideIn,
    /// SlideOut and HitTop, the left and right poles, and CameraPivot/Camera; only MiddlePole is
    /// optional.
    /// </summary>
    protected void MenuAwake()
    {
        transform = base.transform;

        menuSliderTransform = transform.Find("MenuSlider");

        menuRigidbody = transform.Find("MenuSlider").rigidbody;

        hiddenPosition = menuSliderTransform.localPosition;
        shownOffset = 4.3f;

        var menuSoundsTransform = menuSliderTransform.Find("MenuSounds");
        slideInSound = menuSoundsTransform.Find("SlideIn").GetComponent<SoundSource>();
        slideOutSound = menuSoundsTransform.Find("SlideOut").GetComponent<SoundSource>();
        hitTopSound = menuSoundsTransform.Find("HitTop").GetComponent<SoundSource>();

        leftPoleTransform = menuSliderTransform.Find("LeftPole");
        rightPoleTransform = menuSliderTransform.Find("RightPole");
        middlePoleTransform = menuSliderTransform.Find("MiddlePole");
        if (middlePoleTransform != null)
            middlePoleScaleY = middlePoleTransform.localScale.y;
        

        menuCamera = transform.Find("CameraPivot/Camera").camera;
        
        parallaxController = transform.Find("CameraPivot").GetComponent<CenteredLookController>();
		// The web player gets a smaller parallax angle.
		if ( Application.isWebPlayer )
	    	parallaxController.maximumAngle = 2.5f;
        // Network sliders tune the parallax at run time; the handlers are removed again in
        // OnDestroy.
        networkManager = Singletons.networkManager;
        if (networkManager)
        {
            networkManager.onSlider1Changed += OnNetworkSlider1;
            networkManager.onSlider2Changed += OnNetworkSlider2;
            networkManager.onSlider3Changed += OnNetworkSlider3;
        }
        if (sMenuPrefab == null)
        {
            sMenuPrefab = Resources.Load("Menus/Menu") as GameObject;
        }

        if (sStaticBoardSmallPrefab == null)
        {
            sStaticBoardSmallPrefab = Resources.Load("Menus/StaticBoard_Small") as GameObject;
            sStaticBoardMediumPrefab = Resources.Load("Menus/StaticBoard_Medium") as GameObject;
            sStaticBoardLargePrefab = Resources.Load("Menus/StaticBoard_Large") as GameObject;
        }

        if (sVideoBoardPrefab == null)
        {
            sVideoBoardPrefab = Resources.Load("Menus/VideoBoard") as GameObject;
        }

        if (sOnOffBoardPrefab == null)
        {
            sOnOffBoardPrefab = Resources.Load("Menus/OnOffBoard") as GameObject;
        }

        if (sCommandBoardPrefab == null)
        {
            sCommandBoardPrefab = Resources.Load("Menus/CommandBoard") as GameObject;
        }

        // The main camera gets the default field of view and the menu camera a fixed 60.
        Camera.main.fieldOfView = OverviewCameraScript.GetDefaultFOV();
        menuCamera.fieldOfView = 60;
        
        menuCamera.transform.localPosition = new Vector3(
                menuCamera.transform.localPosition.x,
                menuCamera.transform.localPosition.y,
                cameraOffset);
    }
    
    /// <summary>
    /// Touches are handled whenever interaction is allowed, even during the slide, while parallax
    /// and the escape check run only once Shown.
    /// </summary>
    protected void MenuUpdate() {
        
        if (isInteractionAllowed)
        {
            ProcessTouches();
            if (state == State.Shown)
            {
                parallaxController.CustomUpdate();
                CheckEscapeKey();
            }
        }
    }

    private void OnCentered()
    {
        SlideOut();
    }

    /// <summary>
    /// Destroys a spawned quit confirmation, then shows this menu again; Show does nothing if this
    /// menu is already shown, sliding in or rotating.
    /// </summary>
    public virtual void OnChildMenuFinished(Command chosenCommand) {
        if (destroyChildMenuOnFinish)
        {
            Object.Destroy(childMenu.gameObject);
            childMenu = null;
            destroyChildMenuOnFinish = false;
        }
		Show();
    }

    /// <summary>
    /// Only tidies up the spawned child; this menu stays hidden.
    /// </summary>
    public virtual void OnChildMenuQuit() {
        if (destroyChildMenuOnFinish)
        {
            Object.Destroy(childMenu.gameObject);
            childMenu = null;
            destroyChildMenuOnFinish = false;
        }
    }

    /// <summary>
    /// Remove does nothing for boards not in the list; the call that empties the list makes the
    /// menu ready.
    /// </summary>
    public void OnCommandBoardFlappedIn(CommandMenuBoard commandBoard)
    {
        pendingCommandBoards.Remove(commandBoard);
        if (pendingCommandBoards.Count == 0) {
            OnMenuReady();
        }
    }

    /// <summary>
    /// Only promotes SlidingIn to Shown, so a late call after Hide has started leaves the state
    /// alone.
    /// </summary>
    protected virtual void OnMenuReady() {
        if (state == State.SlidingIn)
        {
            state = State.Shown;
        }
    }
    
    private void OnNetworkSlider1(float sliderValue) {
        parallaxController.maximumAngle = sliderValue;
    }

    private void OnNetworkSlider2(float sliderValue) {
        parallaxController.sensitivityExponent = sliderValue;
    }

    private void OnNetworkSlider3(float sliderValue) {
        parallaxController.angleSmoothness = sliderValue;
    }

    void OnDestroy() {
        if (networkManager)
        {
            networkManager.onSlider1Changed -= OnNetworkSlider1;
            networkManager.onSlider2Changed -= OnNetworkSlider2;
            networkManager.onSlider3Changed -= OnNetworkSlider3;
        }
    }

    /// <summary>
    /// Hide ignores repeats while sliding out, so a later choice overwrites chosenCommand and
    /// Finish acts on the last one; while Hidden the command is only stored.
    /// </summary>
    public void OnOptionChosen(Command eCommand) {
        chosenCommand = eCommand;
        if (state != State.Hidden)
        {
            Hide();
        }
    }

    /// <summary>
    /// End of the slide-in tween: covers the case where the setter never saw the value drop, and
    /// makes the menu ready if no command board is still pending.
    /// </summary>
    private void OnSlidIn()
    {
        if (!hasPlayedHitTopSound)
        {
            hitTopSound.Play();
            hasPlayedHitTopSound = true;
            isInteractionAllowed = true;
        }
        if (pendingCommandBoards.Count == 0)
        {
            OnMenuReady();
        }
    }
    
    private void OnSlidOut() {
        StartCoroutine(FinishNextFrame());
    }

    /// <summary>
    /// Only one finger is tracked at a time. The ray reaches 20 units and only the Menu layer; the
    /// finger is claimed only when the hit board accepts the touch, and all other hits go to
    /// ProcessNonMenuBoardTouchBegan.
    /// </summary>
    private void OnTouchBegan( int _fingerId, Vector2 position ) {
        if (fingerId != -1)
        {
            return;
        }
        var ray= menuCamera.ScreenPointToRay(new Vector3(position.x, position.y));
        RaycastHit hit;
        if (Physics.Raycast (ray, out hit, 20f, Layers.Mask(Layers.Layer.Menu))) {
            var menuBoard = FindMenuBoardParent(hit.collider.gameObject);
            if (menuBoard && menuBoard.ProcessTouchBegan(_fingerId, hit.point, hit.collider.gameObject))
            {
                fingerId = _fingerId;
                touchedBoard = menuBoard;
            }
            else
            {
                ProcessNonMenuBoardTouchBegan(_fingerId, hit.point, hit.collider.gameObject);
            }
        }
    }
    
    /// <summary>
    /// Only the tracked finger ends the touch; other fingers are ignored.
    /// </summary>
    private void OnTouchEnded( int _fingerId, Vector2 pos ) {
        if (_fingerId == fingerId && touchedBoard)
        {
            touchedBoard.ProcessTouchEnded(_fingerId);
            fingerId = -1;
            touchedBoard = null;
        }
    }
    
    /// <summary>
    /// Moves are forwarded only while the ray stays on the tracked board; leaving it neither ends
    /// nor releases the touch.
    /// </summary>
    private void OnTouchMoved(int _fingerId, Vector2 position) {
        if (_fingerId == fingerId && touchedBoard)
        {
            var ray= menuCamera.ScreenPointToRay(new Vector3(position.x, position.y));
            RaycastHit hit;
            if (Physics.Raycast (ray, out hit, 20f, Layers.Mask(Layers.Layer.Menu))) {
                var menuBoard = FindMenuBoardParent(hit.collider.gameObject);
                if (menuBoard == touchedBoard)
                {
                    touchedBoard.ProcessTouchMoved(_fingerId, hit.point, hit.collider.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Hook for hits on the Menu layer that no board claimed.
    /// </summary>
    protected virtual void ProcessNonMenuBoardTouchBegan( int _fingerId, Vector3 hitPosition, GameObject touchedObject ) {}

    /// <summary>
    /// With editor controls the mouse acts as finger 0 and a move is sent every frame while a board
    /// is held, whether or not the mouse moved; stationary touches are not forwarded.
    /// </summary>
    private void ProcessTouches() {

        if (Singletons.guiManager.useEditorControls)
        {
            if (Input.GetMouseButtonDown(0))
            {
                OnTouchBegan( 0, Input.mousePosition);
            }
            if (Input.GetMouseButtonUp(0))
            {
                OnTouchEnded( 0, Input.mousePosition);
            }
            if (fingerId != -1)
            {
                OnTouchMoved(0, Input.mousePosition);
            }
        }
        else
        {
            int numTouches = Input.touchCount;
            
            // Handle native touch events
            for (int i = 0; i < numTouches; i++) {
                Touch touch = Input.GetTouch(i);
                {
                    if (touch.phase == TouchPhase.Began) {
                        OnTouchBegan(touch.fingerId, touch.position);
                    }
                    else if(touch.phase == TouchPhase.Moved) {
                        OnTouchMoved(touch.fingerId, touch.position);
                    }
                    else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                        OnTouchEnded(touch.fingerId, touch.position);
                    }
                }
            } 
        }
    }

    /// <summary>
    /// Restores the player's view, with Finish as the callback when it is done.
    /// </summary>
    private void RotateCameraBack()
    {
        Singletons.overviewCameraScript.playerPositionScript.RestoreView(Finish);
        state = State.RotatingCamera;
    }

    /// <summary>
    /// Acts only from Hidden or SlidingOut; from SlidingOut the running slide-out tween is killed
    /// before the view is centred again.
    /// </summary>
    public void Show() {

        if (state == State.Shown)
        {
            return;
        }

        if (state == State.SlidingIn)
        {
            return;
        }

        if (state == State.RotatingCamera)
        {
            return;
        }

        Go.killAllTweensWithTarget(this);
        Singletons.overviewCameraScript.playerPositionScript.CenterView(SlideIn);
        state = State.RotatingCamera;
    }

    /// <summary>
    /// Puts the menu at the camera's pose, hangs the camera under the menu camera, resets the
    /// hit-top tracking, lays out if needed, queues the command boards and starts the upward tween.
    /// </summary>
    protected virtual void SlideIn() {
        gameObject.SetActive(true);

        var cameraTransform = Camera.main.transform;
        transform.position = cameraTransform.position;
        transform.rotation = cameraTransform.rotation;
        cameraOriginalParent = cameraTransform.parent;
        // With identity local rotation the game camera now follows the menu camera until Finish
        // restores its parent.
        cameraTransform.parent = menuCamera.transform;
        cameraTransform.localRotation = Quaternion.identity;
        menuCamera.enabled = true;
        slideInSound.Play();
        hasPlayedHitTopSound = false;
        
        // Negative infinity makes the first tweened value the running maximum.
        maxSliderOffset = float.NegativeInfinity;

        if (needsLayout)
        {
            DoLayout();
        }

        chosenCommand = Command.None;
        pendingCommandBoards.Clear();

        float delay = kCommandBoardFirstDelay;
        foreach (var commandBoard in commandBoards)
        {
            // Each board is hidden at once and re-shown after its jittered delay.
            commandBoard.Hide(true);
            pendingCommandBoards.Add(commandBoard);
            commandBoard.Show(delay + (Random.value - 0.5f) * kCommandBoardShowtimeRandom);
            delay += kCommandBoardShowtimeDifference;
        }

        foreach (var onOffBoard in onOffBoards)
        {
            onOffBoard.SetStateAndRotation();
        }

        Go.killAllTweensWithTarget(this);

        // BackOut overshoots shownOffset before settling, which the menuPosition setter relies on
        // to detect the top.
        Go.to(this, kSlideInDuration, new GoTweenConfig().floatProp("menuPosition",
                        shownOffset).setEaseType(GoEaseType.BackOut).onComplete(t => {
                            OnSlidIn();
                        }));

        state = State.SlidingIn;
    }

    
    /// <summary>
    /// SineOut tween back to 0 after the optional delay; on completion OnSlidOut schedules Finish
    /// for the next frame.
    /// </summary>
    protected virtual void SlideOut(float delay = 0)
    {
        slideOutSound.Play();
        Go.to(this, kSlideOutDuration, new GoTweenConfig().floatProp("menuPosition", 0).setEaseType(GoEaseType.SineOut).setDelay(delay).onComplete(t =>
                {
                    OnSlidOut();
                }));
        state = State.SlidingOut;
    }

}
