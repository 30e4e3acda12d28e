/*
 * A menu board for one Menu.Command that swings on a hinge between a hidden angle of 105 degrees
 * and a shown angle of 0, animated with Go tweens. It reports back to its parent Menu when it
 * finishes flapping in or out. Initialize must run first: it instantiates a hinge system prefab,
 * parents the board under the panel hinge and caches three sounds. DoLayout then places the hinge
 * at the left or right pole and hides the board at once. Show and Hide drive a four-value state
 * machine, so repeated calls during a flap are ignored. A touch, or Escape on a Back or Resume
 * board, starts the flap out, and the chosen command is reported when that tween completes.
 */
using UnityEngine;

public class CommandMenuBoard : MenuBoard
{
    /// <summary>
    /// Seconds for the elastic swing into view; the flap out uses the much shorter
    /// kFlapOutDuration.
    /// </summary>
    private const float kFlapInDuration = 1.5f;
    private const float kFlapOutDuration = 0.2f;
    private const float kIconScale = 0.8f;

    /// <summary>
    /// The Go tweens in Show and Hide animate this property by its name "angle", so renaming it
    /// breaks both; each set rotates the panel hinge about its local Y axis.
    /// </summary>
    public float angle
    {
        get { return _angle; }
        set
        {
            _angle = value;
            panelHingeTransform.localRotation = Quaternion.Euler(0, angle, 0);
        }
    }

    private float _angle;
    private float hingeHiddenAngle = 105;
    private bool isLeftHinge;
    private GameObject hingeSystemGO;
    private Transform panelHingeTransform;
    /// <summary>
    /// Starts as Shown so that the first Hide(true) from DoLayout is not skipped by Hide's early
    /// return on Hidden, which as the first enum member would be the default.
    /// </summary>
    private State state = State.Shown;
    private float hingeShownAngle = 0;
    private Menu.Command eCommand;
    private SoundSource hitSound;
    private SoundSource flapInSound;
    private SoundSource flapOutSound;

    /// <summary>
    /// Shared by every board so the prefab is loaded from Resources only once.
    /// </summary>
    private static GameObject sHingeSystemPrefab = null;

    private enum State
    {
        Hidden,
        Shown,
        FlappingIn,
        FlappingOut
    }

    /// <summary>
    /// Kills any running flap-in tween and blocks menu interaction before flapping out; a board
    /// interrupted while FlappingIn therefore never runs OnFlappedIn, and Hide(false) starts the
    /// flap out whose completion reports eCommand.
    /// </summary>
    private void Activate()
    {
        Go.killAllTweensWithTarget(this);
        parentMenu.isInteractionAllowed = false;
        Hide(false);

        hitSound.Play();
    }

    /// <summary>
    /// While the board is parented to the slider, base.DoLayout positions it there; that local y is
    /// then reused as the hinge height before the board moves back under the panel hinge.
    /// </summary>
    public override void DoLayout(int index, ref float y)
    {
        // keep this panel under the menu that owns it
        transform.parent = parentMenu.menuSliderTransform;
        base.DoLayout(index, ref y);

        // alternate sides of layout
        isLeftHinge = index % 2 == 0;

        // Even indices (0, 2, 4...) hinge on the left pole, and their hinge system is rolled 180
        // degrees about Z to mirror it.
        if (isLeftHinge)
        {
            hingeSystemGO.transform.localRotation = Quaternion.Euler(0, 0, 180);
        }

        // keep the hinges flush with their respective pole
        Transform poleTransform = isLeftHinge ?
            parentMenu.leftPoleTransform :
            parentMenu.rightPoleTransform;
        // X and Z come from the chosen pole and Y from the board's own laid-out height, so each
        // board hangs beside its pole on its own row.
        hingeSystemGO.transform.localPosition = new Vector3(
            poleTransform.localPosition.x,
            transform.localPosition.y,
            poleTransform.localPosition.z);

        // show normally
        transform.parent = panelHingeTransform;

        // hide board at start
        Hide(true);
    }

    /// <summary>
    /// With immediately set, the board snaps to the hidden angle with no sound and no callback, so
    /// no command is reported; otherwise a flap-out tween starts unless one is already running.
    /// </summary>
    public void Hide(bool immediately)
    {
        if (state == State.Hidden) return;

        if (immediately)
        {
            angle = hingeHiddenAngle;
            state = State.Hidden;
        }
        else if (state != State.FlappingOut)
        {
            flapOutSound.Play();

            Go.killAllTweensWithTarget(this);
            Go.to(this, kFlapOutDuration,
                new GoTweenConfig()
                .floatProp("angle", hingeHiddenAngle)
                .onComplete(delegate(AbstractGoTween t)
                {
                    OnFlappedOut();
                }));

            state = State.FlappingOut;
        }
    }

    /// <summary>
    /// Must run before DoLayout, Show or Hide, which use the hinge transform and sounds cached
    /// here; the slider must hold a MenuSounds child with HitBoard, FlapIn and FlapOut children
    /// carrying SoundSource components.
    /// </summary>
    public void Initialize(Menu parentMenu, GameObject iconPrefab, Menu.Command eCommand)
    {
        base.Initialize(parentMenu, iconPrefab, eCommand.ToString());

        if (icon)
        {
            // Multiplies the icon's current scale, shrinking it to 80%.
            icon.transform.localScale *= kIconScale;
        }
        this.eCommand = eCommand;

        // cache references
        boardGO = transform.Find("Panel").gameObject;

        if (sHingeSystemPrefab == null)
        {
            sHingeSystemPrefab = Resources.Load("Menus/HingeSystem") as GameObject;
        }
        // Each board gets its own hinge system, created at the board's pose and parented to the
        // slider.
        hingeSystemGO = Instantiate(sHingeSystemPrefab, transform.position, transform.rotation) as GameObject;
        panelHingeTransform = hingeSystemGO.transform.Find("PoleHinge/PanelHinge");
        hingeSystemGO.transform.parent = parentMenu.menuSliderTransform;
        // this is to make boards flow in and out smoothly (see DoLayout())
        transform.parent = panelHingeTransform;

        Transform menuSounds = parentMenu.menuSliderTransform.Find("MenuSounds");
        hitSound = menuSounds.Find("HitBoard").GetComponent<SoundSource>();
        flapInSound = menuSounds.Find("FlapIn").GetComponent<SoundSource>();
        flapOutSound = menuSounds.Find("FlapOut").GetComponent<SoundSource>();
    }

    private void OnFlappedIn()
    {
        parentMenu.OnCommandBoardFlappedIn(this);
        state = State.Shown;
    }

    private void OnFlappedOut()
    {
        state = State.Hidden;
        // The state is set to Hidden before the parent is told, so the parent sees this board as
        // fully hidden.
        parentMenu.OnOptionChosen(eCommand);
    }

    /// <summary>
    /// Touches are accepted while Shown or still flapping in; the method returns false when the
    /// board is hidden or already flapping out.
    /// </summary>
    public override bool ProcessTouchBegan(int _fingerId, Vector3 hitPosition, GameObject touchedObject)
    {
        if (state == State.Shown || state == State.FlappingIn)
        {
            Activate();
            return true;
        }
        return false;
    }

    /// <summary>
    /// The delay only postpones the swing, while the sound plays at once. A call made while
    /// FlappingOut kills that tween, so the command is never reported, and the board swings back
    /// in.
    /// </summary>
    public void Show(float delay, bool immediately = false)
    {
        if (state == State.Shown) return;

        if (immediately)
        {
            angle = hingeShownAngle;
            state = State.Shown;
        }
        else if (state != State.FlappingIn)
        {
            Go.killAllTweensWithTarget(this);
            Go.to(this, kFlapInDuration,
                new GoTweenConfig()
                .floatProp("angle", hingeShownAngle)
                .setEaseType(GoEaseType.ElasticOut)
                .setDelay(delay)
                .onComplete(delegate(AbstractGoTween t)
                {
                    OnFlappedIn();
                }));

            flapInSound.Play();

            state = State.FlappingIn;
        }
    }

    /// <summary>
    /// Only in the editor or on Android does Escape activate Back and Resume boards. A held key
    /// acts once per flap, because Activate leaves the board FlappingOut.
    /// </summary>
    void Update()
    {
        if (Application.isEditor || Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                if (state == State.Shown || state == State.FlappingIn)
                {
                    if (eCommand == Menu.Command.Back || eCommand == Menu.Command.Resume)
                    {
                        Activate();
                    }
                }
            }
        }
    }
}
