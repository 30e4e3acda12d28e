/*
 * Drives a two-finger bow: the first finger places the bow on screen, a second finger draws the
 * arrow, and releasing fires it. Update reads touch input, or mouse input in editor mode, into two
 * finger ids and screen points, then decides whether to shoot, unequip, or swap the fingers.
 * LateUpdate turns those points into a bow position and plane in world space, places the loaded
 * arrow, draws the string, bends the bow, and derives draw extension, look slow-down and aim
 * shake. After a shot the scenery camera stays off until the player's stop-watching event tweens
 * it back. Activate must follow Awake, which caches the transform it uses.
 */
using UnityEngine;
using System;

public class BowControls : MonoBehaviour
{
    public float kCameraChangeOnFov = 0.5f;
    public float kBowRadius = 0.5f;
    private const float bowStrengthEditor = 1f;

    private const float kWideFOV = 60f;
    private const float kMidFOV = 50f;
    private const float kNearFOV = 40f;

    private float bowPlaneOffset = 3.50377f;
    private float kBasicBowStrength = 9.688473f;
    private const float kAutoShootBowspeed = 70.0f;

    /// <summary>
    /// Setting false unequips the bow first, which clears both finger ids and hides the bow, and
    /// then stores the flag. Setting true only stores it.
    /// </summary>
    public bool bowEnabled
    {
        get
        {
            return _bowEnabled;
        }

        set
        {
            if (!value)
            {
                UnequipBow ();
            }
            _bowEnabled = value;
        }
    }

    private const float kMinExtensionForShot = 0.29f;
    
    private float _fov = kWideFOV;
    /// <summary>
    /// The setter pushes the value to both cameras and nudges the vertical look by the change. For
    /// a tween from 60 to 40 the per-frame steps add up to a change of -20, which gives a total
    /// vertical input of +10 with the default factor of 0.5.
    /// </summary>
    public float fov
    {
        get
        {
            return _fov;
        }
        set
        {
            float change = value - _fov;
            _fov = value;
            sceneryCamera.fieldOfView = _fov;
            bowCamera.fieldOfView = _fov;
            
            Vector2 verticalAddition = new Vector2(0, -change * kCameraChangeOnFov);
            // The input is applied at once through CustomUpdate, so the look stays in step with
            // each tween step.
            verticalRotation.SetInput(verticalAddition);
            verticalRotation.CustomUpdate();
        }
    }

    private const float kFovChangeDuration = 0.2f;

    public const float kBowAngle = 30;
    private float kBowOffsetY = 33.2f;
    private float kBowOffsetX = 163.24f;

    private bool kOrbitMobs = false; // option to orbit mobs can be put here (public) and and then condition to orbit only in that case would need to be added

    /// <summary>
    /// -1 means no finger is assigned. Touch mode stores Unity finger ids here; mouse mode uses 0
    /// for the bow and 1 for the arrow.
    /// </summary>
    private int bowTouchId = -1;
    private int arrowTouchId = -1;

    private Vector2 bowTouchPoint = Vector2.zero;
    /// <summary>
    /// The modified points are the raw touch points plus the handedness offset and the shake, and
    /// they are what the rays are cast through.
    /// </summary>
    private Vector2 bowModifiedPoint = Vector2.zero;
    private Vector2 arrowTouchPoint = Vector2.zero;
    private Vector2 arrowModifiedPoint = Vector2.zero;
    private Vector2 shakeBowVector = Vector2.zero;
    private Vector2 shakeArrowVector = Vector2.zero;

    /// <summary>
    /// Sign of the previous sine sample, used to detect the rising zero crossing at which the shake
    /// direction may be re-rolled.
    /// </summary>
    private float lastBowAmplitudeSign = 0;
    private float lastArrowAmplitudeSign = 0;

    private Vector3 bowMiddle = Vector3.zero;
    private Vector3 bowNormal = Vector3.zero;
    /// <summary>
    /// Unit direction from a point just below the camera to bowMiddle. It is the axis for the bow's
    /// tilt and orientation.
    /// </summary>
    private Vector3 bowMiddleRelativeWithOffset;
    private Vector3 bowPlaneCenter = Vector3.zero;

    private bool isRightHanded = true;

    // settings of current player:
    private float bowStrength = 200000;
    /// <summary>
    /// A value of 1 removes shake entirely; lower values scale the shake up in LateUpdate.
    /// </summary>
    private float accuracy = 1;
    
    /// <summary>
    /// Draw distance beyond BowEndData.zeroExtension, refreshed every LateUpdate. It is 0 whenever
    /// no arrow finger is held.
    /// </summary>
    private float extension = 0;
    private float cameraReturnDuration = 0.2f;
   
    private Vector3 initialMousePosition;
    
    private bool isHidden = false;
    private bool isEditorTargetShot = false;
    
    private bool hasMouseBeenDragged = false;
    
    private Camera sceneryCamera;
    private Camera bowCamera;

    LookFromAcceleratorControl playerControls;
    MouseLookiPhone verticalRotation;

    private Transform _transform;
    private Transform sceneryCameraTransform;
    private Transform origParent;
    
    private BowEndData bowEndData;
    
    private GUIManager guiManager;

    // string for bow
    private LineRenderer stringRenderer;

    private float shakeFactor = 0;

    private bool _bowEnabled = false;
    private bool areControlsFrozen = false;
    
    private SoundSource drawSound;
    private SoundSource releaseSound;
    private SoundSource equipSound;
    
    private Animation bowBendAnimation;
    private AnimationState bowBendAnimationState;
    
    private ConnectionGUI networkManager = null;
    private OverviewCameraScript overviewCameraScript = null;
    /// <summary>
    /// Expects Awake to have cached _transform, and expects the parent to hold a "Camera" child
    /// (with a "BowCamera" child) and a LookFromAcceleratorControl. It starts with the bow hidden
    /// and subscribes to OnStopWatchingArrow, which Deactivate removes again.
    /// </summary>
    public void Activate ()
    {
        MiscUtilities.SetLayerRecursively(gameObject, (int)Layers.Layer.PlayerBow);
        Singletons.player.UseAndLoadStandardArrowType(ArrowControls.ArrowType.AllyArrowStandard);
        Singletons.player.OnStopWatchingArrow += OnStopWatchingArrow;
        sceneryCamera = _transform.parent.Find("Camera").GetComponent<Camera>();
        if (sceneryCamera == null)
        {
            Debug.LogError ("no camera found: " + transform.parent.parent.name);

        }
        bowCamera = sceneryCamera.transform.Find("BowCamera").GetComponent<Camera>();
        HideBow();
        sceneryCameraTransform = sceneryCamera.transform;
        playerControls = _transform.parent.GetComponent<LookFromAcceleratorControl>();
        verticalRotation = playerControls.verticalRotation;
        bowCamera.fieldOfView = sceneryCamera.fieldOfView;
        UpdateFOV(true);

    }
    /// <summary>
    /// Caches child components and selects the handedness at once through OnConfigurationChanged.
    /// Pixel offsets are scaled by screen width over 720, so on a 1440-wide screen kBowOffsetX goes
    /// from 163.24 to 326.48.
    /// </summary>
    void Awake ()
    {
        _transform = transform;

        bowBendAnimation = _transform.Find("Bow").animation;
        // The bend clip is never played. BendBow samples it by hand, so the state is left disabled
        // here.
        bowBendAnimation.wrapMode = WrapMode.Loop;
        bowBendAnimationState = bowBendAnimation["Take 001"];
        bowBendAnimationState.wrapMode = WrapMode.Loop;
        bowBendAnimationState.enabled = false;
        bowBendAnimationState.weight = 1;
        
        stringRenderer = GetComponent<LineRenderer> ();
        overviewCameraScript = Singletons.overviewCameraScript;
        
        bowEndData = gameObject.GetComponent<BowEndData>();

        drawSound = _transform.Find("DrawSound").GetComponent<SoundSource>();
        releaseSound = _transform.Find("ReleaseSound").GetComponent<SoundSource>();
        equipSound = _transform.Find("EquipSound").GetComponent<SoundSource>();

        guiManager = Singletons.guiManager;
        guiManager.onGuiManagerEvent += OnGUIManagerEvent;
        ConfigurationManager.Instance.OnConfigurationChanged += OnConfigurationChanged;
        OnConfigurationChanged();

        float screenScaleFactor = (Screen.width / 720.0f); // we assume here that our container is always oriented vertically
        kBowOffsetX *= screenScaleFactor;
        kBowOffsetY *= screenScaleFactor;
    }

    /// <summary>
    /// Poses the bow by briefly enabling the state just for Sample. For example, extension 0.2
    /// gives normalizedTime 0.3, and extension 0.7 is capped at 0.99. The cap keeps the looping
    /// clip from reaching a full cycle and showing the start pose. With no arrow finger the time is
    /// 0, the rest pose.
    /// </summary>
    void BendBow ()
    {
        bowBendAnimationState.normalizedTime = ((arrowTouchId == -1) ? 0 : Mathf.Min(0.99f, extension * 1.5f));
        bowBendAnimationState.enabled = true;
        bowBendAnimation.Sample();
        bowBendAnimationState.enabled = false;
    }

    /// <summary>
    /// Ray-plane intersection through the arrow finger: t = dot(n, c - o) / dot(n, d). It relies on
    /// bowNormal and bowPlaneCenter already being recomputed this frame by ComputeMiddle and
    /// ComputeNormal.
    /// </summary>
    Vector3 ComputeArrowEnd ()
    {
        Ray arrowRay = bowCamera.ScreenPointToRay(new Vector3 (arrowModifiedPoint.x, arrowModifiedPoint.y));
        float intersectionDistance = Vector3.Dot(bowNormal, bowPlaneCenter - arrowRay.origin) / Vector3.Dot(bowNormal, arrowRay.direction);
        return arrowRay.GetPoint(intersectionDistance);
    }

    /// <summary>
    /// For example, a distance of 0.35 from bowMiddle gives 0.35 - 0.0307 = 0.3193. Distances
    /// inside zeroExtension clamp to 0, and so does any position when no arrow finger is held.
    /// </summary>
    private float ComputeExtension(Vector3 potentialArrowPosition)
    {
        return (arrowTouchId != -1) ? Mathf.Max(0, (bowMiddle - potentialArrowPosition).magnitude - bowEndData.zeroExtension) : 0;
    }

    /// <summary>
    /// bowMiddle sits kBowRadius along the camera ray through the offset bow point. The plane
    /// center sits about 0.035 units below the camera in the camera's local frame.
    /// </summary>
    void ComputeMiddle() 
    {
        Ray middleRay = bowCamera.ScreenPointToRay(new Vector3(bowModifiedPoint.x, bowModifiedPoint.y));
        bowMiddle = middleRay.GetPoint(kBowRadius);

        bowPlaneCenter = sceneryCameraTransform.TransformPoint(0.01f * bowPlaneOffset * Vector3.down);

        bowMiddleRelativeWithOffset = (bowMiddle - (sceneryCameraTransform.position - 0.01f * Vector3.up)).normalized;
    }

    /// <summary>
    /// For a forward axis, up × forward is right and forward × right is up. The normal therefore
    /// starts as the upward perpendicular to the bow direction and is then rolled ±kBowAngle about
    /// that direction for handedness.
    /// </summary>
    void ComputeNormal()
    {
        Vector3 vertical = Vector3.Cross (Vector3.up, bowMiddleRelativeWithOffset);  
        bowNormal = Quaternion.AngleAxis(isRightHanded ? kBowAngle : -kBowAngle, bowMiddleRelativeWithOffset) * Vector3.Cross(bowMiddleRelativeWithOffset, vertical);
        bowNormal.Normalize();
    }
    
    /// <summary>
    /// Removes the loaded arrow and undoes the subscription made in Activate.
    /// </summary>
    public void Deactivate ()
    {
        Singletons.player.DestroyArrow();
        Singletons.player.OnStopWatchingArrow -= OnStopWatchingArrow;
    }

    /// <summary>
    /// Taking the arrow narrows the target FOV to the near value.
    /// </summary>
    void EquipArrow(int fingerId, Vector2 pos)
    {
        drawSound.Play();
        arrowTouchId = fingerId;
        UpdateArrowTouch(pos);
        UpdateFOV(true);
    }

    /// <summary>
    /// Hides the in-game menu, shows the bow and halves the look speed. The target FOV becomes the
    /// mid value.
    /// </summary>
    void EquipBow(int fingerId, Vector2 pos)
    {
        Singletons.ingameMenu.Disable();
        
        equipSound.Play();
        bowTouchId = fingerId;
        UpdateBowTouch(pos);

        ShowBow();

        playerControls.SlowDownFactor = 0.5f;
        
        UpdateFOV(true);
    }

    /// <summary>
    /// Passes false to UnequipBow so the GUI is not re-shown. The flag blocks only new touches and
    /// clicks; moves and releases of held fingers are still processed.
    /// </summary>
    void FreezeControls()
    {
        if (playerControls)
        {
            playerControls.enabled = false;
            UnequipBow(false);
        }
        
        areControlsFrozen = true;
    }
    
    /// <summary>
    /// Hiding only turns off the bow camera. isHidden is the guard that ShowBow checks before
    /// showing it again.
    /// </summary>
    void HideBow()
    {
        if (!isHidden)
        {
            isHidden = true;
            bowCamera.enabled = false;
        }
    }

    /// <summary>
    /// Only one bow model is active at a time. BowEndData is re-pointed at that model's string
    /// attach points, so this must rerun whenever handedness changes.
    /// </summary>
    void InitializeBow ()
    {
        GameObject rightHandedBow = transform.Find ("Bow").gameObject;
        GameObject leftHandedBow = transform.Find ("BowLeft").gameObject;

        rightHandedBow.SetActive (isRightHanded);
        leftHandedBow.SetActive (!isRightHanded);

        bowEndData.InitializeWithBow (isRightHanded);
    }

    /// <summary>
    /// All three checks must pass: extension is above 0.25, bowMiddle lies further along the
    /// camera's forward than the arrow, and the arrow is in front of the camera (positive local z).
    /// </summary>
    bool IsValidArrowPosition (Vector3 potentialArrowPosition)
    {
        return ComputeExtension (potentialArrowPosition) > 0.25f &&
               Vector3.Dot (sceneryCamera.transform.forward, (bowMiddle - potentialArrowPosition)) > 0 &&
               sceneryCamera.transform.InverseTransformPoint (potentialArrowPosition).z > 0;
    }
    
    /// <summary>
    /// Adds two checks for a release: extension above 0.29, and the arrow's horizontal heading
    /// within 25° of the bow camera's heading.
    /// </summary>
    bool IsValidShootingPosition()
    {
        Vector3 potentialArrowPosition = Singletons.player.loadedArrowTransform.position;
        float headingDiff = Vector3.Angle(MiscUtilities.GetHorizontalComponent(bowCamera.transform.forward), MiscUtilities.GetHorizontalComponent(Singletons.player.loadedArrowTransform.forward));
        return IsValidArrowPosition(potentialArrowPosition)
               && ComputeExtension(potentialArrowPosition) > kMinExtensionForShot
               && Mathf.Abs(headingDiff) < 25;
    }

    /// <summary>
    /// Runs only while the player is in the starting position with the bow held. Middle and normal
    /// come first because UpdateBow and UpdateArrow read them. The string and extension follow the
    /// arrow placement, and the bend follows the extension.
    /// </summary>
    void LateUpdate ()
    {
        if (playerControls == null)
        {
            Debug.Log ("playerControls is null: " + transform.parent.parent.name);
        }

        if (playerControls.IsStartingPosition && bowTouchId != -1)
        {
            ComputeMiddle();
            ComputeNormal();
            UpdateBow ();
            UpdateArrow ();

            UpdateBowString();
            
            extension = ComputeExtension(Singletons.player.loadedArrowTransform.position);

            BendBow();
            
                
            if (arrowTouchId == -1)
            {
                playerControls.SlowDownFactor = 0.5f;
            }
            else
            {
                // Drawing further slows the look more. Extension 0.32 gives 1, 0.37 gives 0.5, and
                // 0.42 or more gives 0.
                playerControls.SlowDownFactor = Mathf.Clamp01((0.42f-extension)*10);
            }

            float previousShakeFactor = shakeFactor;
            if (arrowTouchId == -1 || accuracy == 1)
            {
                shakeFactor = 0;
            }
            else
            {
                // Example: with extension 0.4, 0.4^6 × 100000 = 409.6. With accuracy 0.99 this
                // gives 0.01 × 409.6 × 1.5 ≈ 6.14.
                float edgeProduct = Mathf.Pow (extension, 6) * 100000;
                shakeFactor = (1 - accuracy) * edgeProduct * 1.5f; 
            }
            
            
            // Shake rises slowly and falls fast. At 60 fps a rising step closes about 0.17% of the
            // gap, while a falling step closes about 17%.
            shakeFactor = Mathf.Lerp (previousShakeFactor, shakeFactor, Time.deltaTime * ((shakeFactor > previousShakeFactor) ? 0.1f : 10));
        }
        else
        {
            // Outside aiming the look runs at full speed.
            playerControls.SlowDownFactor = 1;
        }
    }

    /// <summary>
    /// Runs when the return tween completes. It restores the camera's parent and the starting
    /// position, and then either re-shows the bow if a finger still holds it or brings the menu and
    /// GUI back.
    /// </summary>
    private void OnCameraReturned ()
    {
        sceneryCameraTransform.parent = origParent;
        playerControls.IsStartingPosition = true;
        if (bowTouchId != -1)
        {
            ShowBow();
        }
        else
        {
            Singletons.ingameMenu.Enable();
            guiManager.ShowGUI();
        }

        Singletons.player.OnArrowCameraReturned ();
    }

    /// <summary>
    /// Each configuration change re-reads handedness and swaps the bow model.
    /// </summary>
    void OnConfigurationChanged ()
    {
        isRightHanded = ConfigurationManager.Instance.isRightHanded;
        InitializeBow ();
    }

    /// <summary>
    /// The camera is re-parented before its local pose is read, so the tween target is relative to
    /// this transform. The camera then jumps to the arrow camera's last world pose and eases back.
    /// It also re-enables the camera and listener that Shoot turned off.
    /// </summary>
    void OnStopWatchingArrow ()
    {
        if (Singletons.player == null || Singletons.player.shotArrowControls == null)
        {
            return;
        }
        origParent = sceneryCameraTransform.parent;
        sceneryCameraTransform.parent = transform;
        
        Vector3 startRot = sceneryCameraTransform.localEulerAngles;
        Vector3 startPos = sceneryCameraTransform.localPosition;
        sceneryCameraTransform.position = Singletons.player.shotArrowControls.lastCameraPosition;
        sceneryCameraTransform.rotation = Singletons.player.shotArrowControls.lastCameraRotation;
                         
        // The duration is 0.2 s, or double that when kOrbitMobs is set.
        Go.to(sceneryCameraTransform, kOrbitMobs ? cameraReturnDuration * 2.0f : cameraReturnDuration, new GoTweenConfig()
                .localPosition(startPos)
                .localRotation(startRot)
                .setEaseType(GoEaseType.SineOut)
                .onComplete(t => 
                {
                    OnCameraReturned();
                })
        );

        overviewCameraScript.SetActiveCamera (sceneryCameraTransform);

        sceneryCamera.enabled = true;
        sceneryCamera.GetComponent<AudioListener>().enabled = true;

    }

    /// <summary>
    /// A first new touch becomes the bow unless the menu consumes it, and a second becomes the
    /// arrow. A further new touch above either held finger unequips both. Ended touches only raise
    /// the ref flags; Update decides what a release means.
    /// </summary>
    void ProcessTouchInput (ref bool bowReleased, ref bool arrowReleased)
    {
        int nbTouch = Input.touchCount;
        
        for (int i = 0; i < nbTouch; i++)
        {
            Touch touch = Input.GetTouch (i);
            
            if (touch.phase == TouchPhase.Began && !areControlsFrozen)
            {
                if (bowTouchId == -1)
                {
                    if (!Singletons.ingameMenu.ProcessTouchBegan(touch.fingerId, touch.position))
                    {
                        EquipBow(touch.fingerId, touch.position);
                    }
                }
                else if (arrowTouchId == -1)
                {
                    EquipArrow(touch.fingerId, touch.position);
                }
                else if (touch.position.y > bowTouchPoint.y || touch.position.y > arrowTouchPoint.y)
                {
                    UnequipBow ();
                }
            }
            else if (touch.phase == TouchPhase.Moved || shakeFactor != 0)
            {
                if (bowTouchId == touch.fingerId)
                {
                    UpdateBowTouch (touch.position);
                }
                else if (arrowTouchId == touch.fingerId)
                {
                    UpdateArrowTouch (touch.position);
                }
            }
            
            if (touch.phase == TouchPhase.Canceled)
            {
                if (bowTouchId == touch.fingerId)
                {
                    UnequipBow ();
                }
                else if (arrowTouchId == touch.fingerId)
                {
                    UnequipArrow ();
                }
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                if (bowTouchId == touch.fingerId)
                {
                    bowReleased = true;
                }
                else if (arrowTouchId == touch.fingerId)
                {
                    arrowReleased = true;
                }
                
            }
        }
    }

    void OnGUIManagerEvent (GUIManager.GUIManagerEvent gmEvent)
    {
        switch (gmEvent) {
        case GUIManager.GUIManagerEvent.FreezeControls:
            FreezeControls ();
            break;
        case GUIManager.GUIManagerEvent.UnfreezeControls:
            UnfreezeControls ();
            break;
        default:
            break;
        }
    }
    
    /// <summary>
    /// Editor controls: one press equips both bow and arrow at the cursor. A release without
    /// dragging counts as a click: it auto-aims at whatever a 300-unit raycast hits, or unequips on
    /// a miss. A right click cancels.
    /// </summary>
    void ProcessMouseInput (ref bool bowReleased, ref bool arrowReleased)
    {
        if (!playerControls.IsStartingPosition)
        {
            return;
        }
        
        if (Input.GetMouseButtonDown (0) && !areControlsFrozen)
        {
            if (bowTouchId == -1)
            {
                if (!Singletons.ingameMenu.ProcessTouchBegan(0, Input.mousePosition))
                {
                    EquipBow (0, Input.mousePosition);
                    EquipArrow (1, Input.mousePosition);
                    hasMouseBeenDragged = false;
                    initialMousePosition = Input.mousePosition;
                }
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (bowTouchId != -1)
            {
                if (!hasMouseBeenDragged)
                {
                    Ray ray = bowCamera.ScreenPointToRay(Input.mousePosition);
                    
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, 300.0f))
                    {
                        EquipBow(0, Input.mousePosition);
                        EquipArrow(1, Input.mousePosition);
                        
                        // The arrow is moved to the camera and aimed by Ballistics at the hit
                        // point for the fixed speed. isEditorTargetShot makes Shoot use that same
                        // speed.
                        Singletons.player.loadedArrowTransform.position = sceneryCameraTransform.position;
                        
                        isEditorTargetShot = true;
                        Vector3 shootingDirection = Vector3.zero;
                        
                        if (shootingDirection == Vector3.zero)
                        {
                            shootingDirection = Ballistics.ComputeDirectionForStaticTarget(Singletons.player.loadedArrowTransform.position, hit.point, kAutoShootBowspeed);
                        }

                        Singletons.player.loadedArrowTransform.LookAt(Singletons.player.loadedArrowTransform.position + shootingDirection, Vector3.up);
                    }
                    else
                    {
                        UnequipBow();
                    }
                }
                
                bowReleased = true;
                arrowReleased = true;
            }
        }
        else if (Input.GetMouseButtonDown (1))
        {
            if (bowTouchId != -1)
            {
                UnequipBow ();
            }
        }

        if (bowTouchId != -1)
        {
            UpdateArrowTouch (Input.mousePosition);
            
            if (!Input.GetKey (KeyCode.LeftShift))
            {
                // Unless LeftShift is held, the axes shift the bow point by up to 2 pixels per
                // frame. A squared distance over 20, about 4.5 pixels, from the press point counts
                // as a drag.
                UpdateBowTouch (bowTouchPoint + 2 * new Vector2 (Input.GetAxis ("Horizontal"), Input.GetAxis ("Vertical")));
                
                if ((Input.mousePosition - initialMousePosition).sqrMagnitude > 20)
                {
                    hasMouseBeenDragged = true;
                }
            }
        }
    }

	void Update ()
    {
        // Input
        bool bowReleased = false;
        bool arrowReleased = false;
        // Reset each frame, so only a click handled in this same frame uses the fixed auto-shoot
        // speed.
        isEditorTargetShot = false;
        
        if (guiManager.useEditorControls)
        {
            ProcessMouseInput(ref bowReleased, ref arrowReleased);
        }
        else
        {
            ProcessTouchInput(ref bowReleased, ref arrowReleased);
        }
        
        if (arrowTouchId != -1)
        {
            if (bowReleased || arrowReleased)
            {
                // Inside the editor the shooting-position checks are skipped.
                if (playerControls.IsStartingPosition && (IsValidShootingPosition() || Application.isEditor))
                {
                    Shoot ();
                }
                else
                {
                    // When a release fails, lifting the bow finger drops both bow and arrow, while
                    // lifting the arrow finger drops only the arrow.
                    if (bowReleased)
                    {
                        UnequipBow ();
                    }
                    else if (arrowReleased)
                    {
                        UnequipArrow ();
                    }
                }
            }
        }
              

        // Shoot clears only the arrow finger. Releasing the bow in the same frame still unequips
        // it; otherwise the bow stays held and reappears when the camera returns.
        if (bowReleased && bowTouchId != -1)
        {
            UnequipBow ();
        }

        // switch arrow if arrow held while bow is displayed
        if (arrowTouchId != -1 && bowTouchId != -1 && bowTouchPoint.y < arrowTouchPoint.y)
        {
            // Screen y grows upward, so the bow finger sitting lower than the arrow finger
            // triggers the swap. The copies are needed because UpdateBowTouch overwrites
            // bowTouchPoint.
            int tmpBowTouchId = bowTouchId;
            Vector2 tmpBowTouchPoint = bowTouchPoint;

            UpdateBowTouch (arrowTouchPoint);
            bowTouchId = arrowTouchId;
            arrowTouchId = tmpBowTouchId;

            UpdateArrowTouch (tmpBowTouchPoint);
        }
    }

    /// <summary>
    /// Prefers the point projected from the arrow finger. If there is no arrow finger or the point
    /// fails IsValidArrowPosition, the arrow is placed on the string instead.
    /// </summary>
    void UpdateArrow ()
    {
        bool needsFallback = true;

        if (arrowTouchId != -1)
        {
            Vector3 potentialArrowPosition = ComputeArrowEnd();
            if (IsValidArrowPosition (potentialArrowPosition))
            {
                Singletons.player.loadedArrowTransform.position = potentialArrowPosition;
                needsFallback = false;
            }
        }

        // fallback
        if (needsFallback)
        {
            Line stringLine = new Line(bowEndData.stringLeftAttach.position, (bowEndData.stringLeftAttach.position - bowEndData.stringRightAttach.position).normalized);

            Vector3 bowRay = (bowMiddle - sceneryCameraTransform.position).normalized;

            
            Vector3 vDirection = Vector3.Cross(sceneryCameraTransform.up, bowRay);
            Plane planeBow = new Plane(bowMiddle, vDirection);

            // When the string line crosses the plane built from bowMiddle and the
            // camera-up/bow-ray cross product exactly once, that crossing is used. Otherwise
            // bowMiddle is projected onto the string through its center.
            if (stringLine.Intersect(planeBow) && stringLine.numIntersections == 1)
            {
                Singletons.player.loadedArrowTransform.position = stringLine.intersections[0];
            }
            else
            {
                Vector3 center = 0.5f * (bowEndData.stringLeftAttach.position + bowEndData.stringRightAttach.position);
                Singletons.player.loadedArrowTransform.position = (center + Vector3.Project((bowMiddle - center), bowEndData.stringRightAttach.position - center));
            }
        }

        // In every branch the arrow points at bowMiddle, with bowNormal as its up vector.
        Singletons.player.loadedArrowTransform.LookAt (bowMiddle, bowNormal);
    }

    /// <summary>
    /// The sine runs at 5.2 rad/s with a 0.5 s phase. At each rising zero crossing there is a 40%
    /// chance the shake direction turns by up to ±10°. Example: shakeFactor 6.14 with a unit
    /// direction moves the point by up to about 3 pixels.
    /// </summary>
    void UpdateArrowTouch(Vector2 position)
    {
        arrowTouchPoint = position;
        arrowModifiedPoint = arrowTouchPoint;

        
        float amplitude = Mathf.Sin(5.2f * (Time.timeSinceLevelLoad + 0.5f));
        float curSign = Mathf.Sign (amplitude);
        if (curSign != lastArrowAmplitudeSign && curSign == 1 && UnityEngine.Random.value < 0.4f)
        {
            Vector3 rotatedShake = Quaternion.Euler (0, (0.5f - UnityEngine.Random.value) * 20, 0) * new Vector3 (shakeArrowVector.x, 0, shakeArrowVector.y);

            shakeArrowVector = new Vector2(rotatedShake.x, rotatedShake.z);
        }

        lastArrowAmplitudeSign = curSign;

        arrowModifiedPoint += 0.5f * shakeFactor * amplitude * shakeArrowVector;
    }

    /// <summary>
    /// The bow's forward is bowNormal, and its up is bowNormal × the bow direction.
    /// </summary>
    void UpdateBow ()
    {
       
        _transform.position = bowMiddle;

        Vector3 vertical = Vector3.Cross (bowNormal, bowMiddleRelativeWithOffset);
        _transform.rotation = Quaternion.LookRotation (bowNormal, vertical);
    }

    /// <summary>
    /// Builds a three-point string: left attach, the nock point, then right attach. The nock is the
    /// arrow while drawn, and the midpoint of the attachments otherwise.
    /// </summary>
    void UpdateBowString()
    {
        stringRenderer.SetPosition(0, bowEndData.stringLeftAttach.position);
        if (arrowTouchId != -1)
        {
        stringRenderer.SetPosition(1, Singletons.player.loadedArrowTransform.position);
        }
        else
        {
            stringRenderer.SetPosition(1, 0.5f * (bowEndData.stringLeftAttach.position + bowEndData.stringRightAttach.position));
        }
        stringRenderer.SetPosition(2, bowEndData.stringRightAttach.position);
    }



    /// <summary>
    /// In touch mode the bow is drawn beside the finger rather than under it. Unscaled, the
    /// right-handed offset (163.24, 33.2) rotated 30° becomes about (125, 110) pixels; the
    /// left-handed one mirrors it to about (-125, 110). The shake here uses 6 rad/s, turns of up to
    /// ±15°, and twice the arrow's scale.
    /// </summary>
    void UpdateBowTouch(Vector2 position)
    {
        bowTouchPoint = position;
        bowModifiedPoint = bowTouchPoint;

        if (!guiManager.useEditorControls)
        {
            Vector3 offset = Quaternion.Euler (0, 0, isRightHanded ? kBowAngle : -kBowAngle) * new Vector3 (isRightHanded ? kBowOffsetX : -kBowOffsetX, kBowOffsetY);
            bowModifiedPoint.x += offset.x;
            bowModifiedPoint.y += offset.y;
        }
        
        float amplitude = Mathf.Sin(6.0f * Time.timeSinceLevelLoad);
        float curSign = Mathf.Sign (amplitude);
        if (curSign != lastBowAmplitudeSign && curSign == 1 && UnityEngine.Random.value < 0.4f)
        {
            Vector3 rotatedShake = Quaternion.Euler (0, (0.5f - UnityEngine.Random.value) * kBowAngle, 0) * new Vector3 (shakeBowVector.x, 0, shakeBowVector.y);

            shakeBowVector = new Vector2(rotatedShake.x, rotatedShake.z);
        }

        lastBowAmplitudeSign =  curSign;

        bowModifiedPoint += 2 * shakeFactor * amplitude * shakeBowVector;


    }

    /// <summary>
    /// Dropping the arrow widens the target FOV back to the mid value.
    /// </summary>
    void UnequipArrow(){
        arrowTouchId = -1;
        UpdateFOV(true);
    }

    /// <summary>
    /// Clears the arrow before the bow. The GUI comes back only in the starting position; during an
    /// arrow flight, OnCameraReturned does this instead.
    /// </summary>
    void UnequipBow(bool showGUI = true)
    {
        UnequipArrow();
        bowTouchId = -1;

        HideBow();
        
        hasMouseBeenDragged = false;

        if (showGUI && playerControls.IsStartingPosition)
        {
            Singletons.ingameMenu.Enable();
            guiManager.ShowGUI();
            UpdateFOV(true);
        }
    }

    /// <summary>
    /// FOV targets are 60 with no bow, 50 with the bow only, and 40 with both fingers. Running
    /// tweens on this object are killed first so two tweens never drive the fov setter at once.
    /// Nothing changes when useFOVChange is off.
    /// </summary>
    void UpdateFOV (bool withAnimation = true)
    {
        if (!guiManager.useFOVChange)
        {
            return;
        }

        float destFov;
        if (bowTouchId == -1)
        {
            destFov = kWideFOV;
        }
        else if (arrowTouchId == -1)
        {
            destFov = kMidFOV;
        }
        else
        {
            destFov = kNearFOV;
        }

        // Tween
        if (fov != destFov)
        {
            Go.killAllTweensWithTarget(this);
            if (withAnimation)
            {
                Go.to(this, kFovChangeDuration, new GoTweenConfig().floatProp("fov", destFov).setEaseType(GoEaseType.SineInOut)); 
            }
            else
            {
                this.fov = destFov;
            }
        }
    }

    /// <summary>
    /// bowStrength is releaseSpeed divided by 60. The web player overrides accuracy with 0.995 and
    /// raises strength by 1.32×.
    /// </summary>
    public void SetSkills(float releaseSpeed, float timeFactor, float accuracy)
    {
        bowStrength = releaseSpeed/kWideFOV;

        if (guiManager.useEditorControls)
        {
            bowStrength *= bowStrengthEditor;
        }

        this.accuracy = accuracy;

        if (Application.isWebPlayer)
        {
            this.accuracy = 0.995f;
            bowStrength = bowStrength * 1.32f;
        }
    }



    void Shoot ()
    {
        releaseSound.Play(); 
        // Example: bowStrength 1 at extension 0.4 gives 9.688473 × 1000 × 0.004096 ≈ 39.7.
        float currentSpeed = bowStrength * kBasicBowStrength * 1000 * Mathf.Pow(extension, 6);
        
        if (isEditorTargetShot)
        {
            currentSpeed = kAutoShootBowspeed;
        }
        
        Debug.Log (" Shoot, extension: " + extension + " speed: " + currentSpeed + " fov: " + sceneryCamera.fieldOfView);

        // The tilt sent along is the same ±kBowAngle used for the bow's roll.
        Singletons.player.loadedArrowControls.Shoot(currentSpeed, sceneryCameraTransform, sceneryCamera.fieldOfView, isRightHanded ? kBowAngle : -kBowAngle); 
        Singletons.player.OnShoot();
        arrowTouchId = -1;
        HideBow();
        
        sceneryCamera.enabled = false;
        sceneryCamera.GetComponent<AudioListener>().enabled = false;
        // Leaving the starting position stops LateUpdate's bow work and the mouse input until
        // OnCameraReturned sets it back.
        playerControls.IsStartingPosition = false;
        
        UpdateFOV(true);
    }

    /// <summary>
    /// Does nothing while already shown or while the player is out of the starting position. The
    /// pose is recomputed before the camera is enabled. Shake restarts at zero with fresh random
    /// directions inside the unit circle.
    /// </summary>
    public void ShowBow ()
    {
        if (!isHidden || !playerControls.IsStartingPosition)
        {
            return;
        }

        if (bowTouchId != -1)
        {
            ComputeMiddle();
            ComputeNormal();
            UpdateBow ();
        }

        isHidden = false;
        bowCamera.enabled = true;

        shakeFactor = 0;
        shakeArrowVector = UnityEngine.Random.insideUnitCircle;
        shakeBowVector = UnityEngine.Random.insideUnitCircle;

        guiManager.HideGUI();
    }

    /// <summary>
    /// Re-enables look control and lets new touches and clicks equip again.
    /// </summary>
    void UnfreezeControls ()
    {
        if (playerControls)
        {
            playerControls.enabled = true;
        }
        
        areControlsFrozen = false;
   	}
}
