/*
 * Simulates an arrow's flight with its own ballistics and resolves what it hits. Init binds the
 * arrow to its owner, measures its length, caches its sounds and enters Loaded. Shoot splits the
 * launch velocity and enters Flying, and each LateUpdate then moves the tip and linecasts from the
 * previous tip to the new one. A hit sticks the arrow, parents it to the collider, plays a surface
 * sound or particles and raises an ArrowEvent. FixedUpdate then times the Stuck state and either
 * raises StopWatching or destroys the arrow, and OnDestroy also raises StopWatching.
 */
using UnityEngine;

public class ArrowControls : MonoBehaviour
{
    /// <summary>
    /// 9.81 × 1.25 = 12.2625 units per second squared, applied only to verticalVelocity in Move.
    /// </summary>
    public const float kGravity = 9.81f * 1.25f;    // Real gravity plus a bit for the gameplay
    private const float kArrowTerrainStuckWatchTime = 0.8f; // To watch arrows that don't hit mesh colliders.
    private const float kSplashDelta = -0.02f;              // Offset so that the splash or smoke trail doesn't clip into mesh
    public GameObject arrowFollowCameraPrefab;
    /// <summary>
    /// Each effect is one inactive scene instance, created once and reused for every hit by moving
    /// it and re-emitting its particles.
    /// </summary>
    static GameObject sWaterSplashPrefab;                   // Shared by all ArrowControl scripts.
    static GameObject sWoodHitPrefab;
    static GameObject sMetalHitPrefab;   
    // Generic State
    public struct ArrowEvent
    {
        public enum EType
        {
            KilledTarget,
            InjuredTarget,
            HitScenery,
            HitSceneryTarget,
            FlewTooFar,
            StopWatching,
        }

        private EType type;
        public ArrowEvent(EType _type)
        {
            type = _type;
        }

        public ArrowEvent.EType Type
        {
            get { return type; }
            set { type = value; }
        }
    }

    public delegate void ArrowEventHandler(ArrowControls sender, ArrowEvent _event);

    /// <summary>
    /// Every raise site checks for null first, since an arrow may have no listener.
    /// </summary>
    public event ArrowEventHandler OnArrowEvent;

    public int score { get; private set; }
    public float hitSpeed { get; private set; }
    public Vector3 lastCameraPosition { get; private set; }
    public Quaternion lastCameraRotation { get; private set; }
    public enum ArrowType
    {
        AllyArrowStandard,
        MultiPlayer1,
        MultiPlayer2,
        MultiPlayer3,
        MultiPlayer4,
        OpponentArrowStandard,
    }

    public enum EState
    {
        Loaded,
        Stuck,
        Flying,
    }

    public Archer owner { get; private set; }       // The archer that shot this arrow

    // State
    private bool isHidden;
    private Renderer[] renderComponents;
    /// <summary>
    /// Sum of the z sizes of the child renderers named _Top or _Shaft; it converts between the tip
    /// position and the transform position.
    /// </summary>
    private float length;

    /// <summary>
    /// Seconds since the last ChangeToState; Flying advances it in LateUpdate and Stuck advances it
    /// in FixedUpdate.
    /// </summary>
    private float stateTime;
    /// <summary>
    /// Roll in degrees, applied about the arrow's forward axis in SetTransform.
    /// </summary>
    private float bowAngle;
    private bool useSmokeTrail;
    /// <summary>
    /// Sampled in LateUpdate while stuck and read in FixedUpdate, which carries per-frame input
    /// into the fixed step.
    /// </summary>
    private bool wasCancelPressed;
    /// <summary>
    /// Velocity is kept in two parts so that gravity changes only the vertical one and the editor
    /// A/D keys turn only the horizontal one.
    /// </summary>
    private Vector3 horizontalVelocity;
    private Vector3 verticalVelocity;

    /// <summary>
    /// Tip position before the latest Move; together with arrowTop it forms the segment tested for
    /// hits.
    /// </summary>
    private Vector3 oldArrowTop;
    public Vector3 ArrowTop         { get { return arrowTop; } }
    private Vector3 arrowTop;

    private Vector3 arrowDirection;
    /// <summary>
    /// Tip position at launch; once the tip is more than 110 units from it, the flight ends.
    /// </summary>
    private Vector3 startingLocation;

    // Sounds
    private SoundSource hitWoodSound;
    private SoundSource hitWaterSound;
    private SoundSource hitGrassSound;
    private SoundSource hitRockSound;
    private SoundSource hitMetalSound;
    private SoundSource hitVibrateSound;
    private SoundSource hitFoliageSound;
    private SoundSource flySound;

    // Cached components
    private TimeManager timeManager;
    private ArrowFollowCamera arrowFollowCamera;
    private ArrowTarget arrowTarget;

    // The arrow's own following camera.
    private GameObject _camera;
    public GameObject ArrowCamera { get { return _camera; } }       // Arrow following camera or none if in loaded or stuck state

    // Cached transform
    private Transform _transform;
    private EState state;
    public EState State     { get { return state; } }

    void Awake()
    {
        // The first arrow to wake creates each shared effect. Later arrows find it set and skip,
        // and if it has been destroyed, Unity's null test lets the next arrow recreate it.
        if (sWaterSplashPrefab == null)
        {
            sWaterSplashPrefab = Instantiate(Resources.Load("Prefabs/WaterSplash")) as GameObject;
            sWaterSplashPrefab.gameObject.SetActive(false);
        }
        if (sWoodHitPrefab == null)
        {
            sWoodHitPrefab = Instantiate(Resources.Load("Prefabs/WoodHit")) as GameObject;
            sWoodHitPrefab.gameObject.SetActive(false);
        }
        if( sMetalHitPrefab == null)
        {
            sMetalHitPrefab = Instantiate(Resources.Load( "Prefabs/MetalHitSparks")) as GameObject;
            sMetalHitPrefab.gameObject.SetActive(false);
        }
    }

    private void ChangeToState(EState _state)
    {
        // Only in the editor and only for the player's arrow: entering Loaded or Stuck restores
        // normal time, so slow motion set with the right mouse button ends with the flight.
        if (Application.isEditor && timeManager && owner.isPlayer)
        {
            // Anytime we arrive in a non-flying state while using the editor
            // we want to return to normal time.
            if ( _state != EState.Flying )
            {
                timeManager.timeWarp = 1.0f;
            }
        }

        state = _state;
        // Each state's timeout counts from the moment the state is entered.
        stateTime = 0;
    }

    private void CheckEditorFlightControls()
    {
        // Arrows owned by other archers ignore the keys, while an arrow with no owner still
        // responds.
        if (owner != null && !owner.isPlayer)
        {
            return;
        }

        // Free flight controls: A left, D right, W up, S down;
        // mouse right to change time scale during flight
        if (Input.GetMouseButtonDown(1))
        {
            timeManager.timeWarp = 0.1f;
        }
        else if (Input.GetMouseButtonUp(1))
        {
            timeManager.timeWarp = 1.0f;
        }
        if (Input.GetKey(KeyCode.A))
        {
            // Turns the horizontal velocity by 100 degrees per second about the up axis, about
            // 1.67 degrees per frame at 60 fps. The else-if chain lets only one key act per frame,
            // with A first.
            horizontalVelocity = Quaternion.Euler(0, -Time.deltaTime * 100, 0) * horizontalVelocity;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            horizontalVelocity = Quaternion.Euler(0, Time.deltaTime * 100, 0) * horizontalVelocity;
        }
        else if (Input.GetKey(KeyCode.W))
        {
            // W and S change vertical speed by 100 units per second.
            verticalVelocity += Time.deltaTime * 100 * Vector3.up;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            verticalVelocity -= Time.deltaTime * 100 * Vector3.up;
        }
    }

    private void CheckForHit()
    {
        // Check if arrow has collided with anything
        float distanceFromStart = (arrowTop - startingLocation).magnitude;
        RaycastHit rayCastHit;
        // Beyond 110 units from the launch tip the flight ends as FlewTooFar, and no hit test runs
        // that frame.
        if (distanceFromStart > 110.0)
        {
            HitSky();
        }
        else if (Physics.Linecast(oldArrowTop, arrowTop, out rayCastHit, ~Layers.Mask(Layers.Layer.NavAgent)))
        {
            flySound.Stop();
            ChangeToState(EState.Stuck);
            if (useSmokeTrail)
            {
                // The smoke trail is switched off half a second after the hit.
                Invoke("TurnOffSmokeTrail", 0.5f);
            }
            // The tip snaps to the hit point and the transform is pulled back by 0.9 of the
            // length, so a tenth of the arrow sits past the surface. For example, a 1 unit arrow
            // ends 0.9 units back along its direction.
            arrowTop = rayCastHit.point;
            SetTransform(arrowTop - 0.9f * length * arrowDirection);
            // As a child of the hit object, the stuck arrow moves with that object.
            _transform.parent = rayCastHit.collider.gameObject.transform;
            // Hit speed uses only the stored velocities, so wind is not included.
            hitSpeed = (verticalVelocity + horizontalVelocity).magnitude;
            if (owner)
            {
                Debug.Log(owner.name + "'s arrow hit " + rayCastHit.collider.name + " with speed " + hitSpeed);
            }
            else
            {
                Debug.Log("Ownerless arrow hit " + rayCastHit.collider.name + " with speed " + hitSpeed);
            }
            // Check to see if we've hit a target
            if (rayCastHit.collider.CompareTag("SceneryTarget"))
            {
                HitSceneryTarget(rayCastHit, hitSpeed);
            }
            else
            {
                HitOther(rayCastHit, hitSpeed);
            }
        }
    }

    public ArrowTarget GetTarget()
    {
        return arrowTarget;
    }

    void FixedUpdate()
    {
        if (state != EState.Stuck)
        {
            return;       // Only interested in and updated for the stuck state
        }

        stateTime += Time.fixedDeltaTime;
        // The tip is recomputed from the transform because the stuck arrow may be moving with its
        // parent.
        arrowTop = _transform.position + arrowDirection * length;

        // A click counts only while the game manager allows cancelling.
        bool shouldCancel = Singletons.gameManager.CanCancelWatchCamera() && wasCancelPressed;

        if( null != arrowTarget)
        {
            // A hit target decides how long to watch through KeepWatching. Once that ends, or on a
            // permitted cancel, StopWatching is raised on every fixed step while the arrow stays
            // in place.
            if (!arrowTarget.KeepWatching(stateTime) || shouldCancel) {
                if( arrowFollowCamera)
                {
                    // The final camera pose is stored before the event so handlers can read where
                    // the view ended.
                    lastCameraPosition = arrowFollowCamera.transform.position;
                    lastCameraRotation = arrowFollowCamera.transform.rotation;
                }
                if (OnArrowEvent != null) {
                    OnArrowEvent(this, new ArrowEvent(ArrowEvent.EType.StopWatching));
                }
            }
        }
        else if( stateTime > kArrowTerrainStuckWatchTime || shouldCancel )
        {
            Destroy(gameObject);
        }
    }

    private void Hide()
    {
        // Runs only once, and does nothing before Init has filled renderComponents.
        if (isHidden)
        {
            return;
        }
        if (null == renderComponents)
        {
            return;
        }
        isHidden = true;
        foreach (Renderer renderer in renderComponents)
        {
            renderer.enabled = false;
        }
    }

    private void HitOther(RaycastHit rayCastHit, float hitSpeed)
    {
        if (rayCastHit.collider.CompareTag("Terrain"))
        {
            hitGrassSound.Play();
        }
        else if( rayCastHit.collider.CompareTag( "Metal"))
        {
            PlayMetalEffect(rayCastHit.point, rayCastHit.normal);
            hitMetalSound.Play();
        }
        else if (rayCastHit.collider.CompareTag("Wood"))
        {
            PlayWoodEffect(rayCastHit.point, rayCastHit.normal);
            hitWoodSound.Play();
        }
        else if (rayCastHit.collider.CompareTag("Tree"))
        {
            Material material = MiscUtilities.GetMaterialFromRaycastHit(rayCastHit);
            Debug.Log("Arrow hit tree, material: " + material.name);

            // Tree hits are split by the hit material: a name containing "Bark " counts as wood,
            // and anything else counts as foliage, which also hides the arrow.
            if (material.name.Contains("Bark "))
            {
                PlayWoodEffect(rayCastHit.point, rayCastHit.normal);
                hitWoodSound.Play();
            }
            else
            {
                Hide();
                hitFoliageSound.Play();
            }
        }
        else
        {
            hitRockSound.Play();
        }
        // HitScenery is raised for every non-target surface once its sound has started.
        if (OnArrowEvent != null)
        {
            OnArrowEvent(this, new ArrowEvent(ArrowEvent.EType.HitScenery));
        }
    }

    private void HitSceneryTarget(RaycastHit rayCastHit, float hitSpeed)
    {
        // Notify target that it's been hit
        arrowTarget = rayCastHit.collider.transform.GetComponent<ArrowTarget>();
        // The target is looked up on the collider first and then on its direct parent. Having it
        // set makes FixedUpdate wait on KeepWatching instead of the terrain timeout.
        if (arrowTarget == null)
        {
            arrowTarget = rayCastHit.collider.transform.parent.GetComponent<ArrowTarget>();
        }
        PlayEffectForTarget(arrowTarget, rayCastHit.point, rayCastHit.normal);
        int arrowScore;
        // The target gets the hit speed, the flight direction and the owning archer, and it fills
        // arrowScore.
        arrowTarget.OnDirectArrowHit(rayCastHit, (verticalVelocity + horizontalVelocity).magnitude, arrowDirection, owner, out arrowScore);
        // The arrow is hidden on targets that don't show stuck arrows, but it stays alive for the
        // watch period.
        if (!arrowTarget.ShouldShowStuck())
        {
            Hide();
        }
        if (OnArrowEvent != null)
        {
            OnArrowEvent(this, new ArrowEvent(ArrowEvent.EType.HitSceneryTarget));
        }
    }

    private void HitSky()
    {
        if (OnArrowEvent != null)
        {
            OnArrowEvent(this, new ArrowEvent(ArrowEvent.EType.FlewTooFar));
        }
        // Destroying the arrow raises StopWatching through OnDestroy, after FlewTooFar.
        Destroy(gameObject);
    }

    private bool IsCancelPressed()
    {
        // The editor and web player use a left click this frame; other platforms use any touch
        // that began this frame.
        if (Application.isEditor || Application.isWebPlayer)
        {
            return Input.GetMouseButtonDown(0);
        }

        for (int i = 0; i < Input.touchCount; ++i)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                return true;
            }
        }
        return false;
    }

    public void Init(Archer owner)
    {
        this.owner = owner;
        _transform = transform;

        _transform.Find("Smoke Trail").gameObject.SetActive(false);
        // Only non-player arrows get a smoke trail; it starts off here and Shoot switches it on.
        useSmokeTrail = !owner.isPlayer;

        renderComponents = GetComponentsInChildren<Renderer>();
        length = 0.0f;
        foreach (Renderer renderer in renderComponents)
        {
            Bounds b = renderer.bounds;
            // Renderer bounds are world-space, so this relies on the arrow lying along z, as at
            // the identity rotation LoadArrow creates it with. For example, a 0.2 deep _Top and a
            // 0.8 deep _Shaft give a length of 1.0.
            if (renderer.gameObject.name.EndsWith("_Top") || renderer.gameObject.name.EndsWith("_Shaft"))
            {
                length += b.size.z;
            }
        }

        // timeManager is still unset on the first Init, so this call skips the editor time reset.
        ChangeToState(EState.Loaded);

        hitWoodSound = _transform.Find("HitWoodSound").GetComponent<SoundSource>();
        hitWaterSound = _transform.Find("HitWaterSound").GetComponent<SoundSource>();
        hitVibrateSound = _transform.Find("HitVibrateSound").GetComponent<SoundSource>();
        hitRockSound = _transform.Find("HitRockSound").GetComponent<SoundSource>();
        hitGrassSound = _transform.Find("HitGrassSound").GetComponent<SoundSource>();
        hitFoliageSound = _transform.Find("HitFoliageSound").GetComponent<SoundSource>();
        hitMetalSound = _transform.Find("HitMetalSound").GetComponent<SoundSource>();
        flySound = _transform.Find("FlySound").GetComponent<SoundSource>();
        timeManager = Singletons.timeManager;
    }

    void LateUpdate()
    {
        if (state == EState.Stuck)
        {
            // While stuck, this method only samples input for FixedUpdate to act on.
            wasCancelPressed = IsCancelPressed();
            return;
        }

        // In Loaded only the timer advances; only Flying moves the arrow.
        stateTime += Time.deltaTime;

        switch (state)
        {
            case EState.Flying:
                if (Application.isEditor)
                {
                    CheckEditorFlightControls();
                }
                Move();
                CheckForHit();
                break;
        }

    }

    private void Move()
    {
        // We're using our own simplistic method for computing the arrow flight. We don't use
        // the same model as rigidbodies since we need better control over the flight.

        // Compute velocity for vertical component
        float dt = Time.deltaTime;
        // Gravity acts only on the vertical part: after 0.5 s, a vertical speed of 0 becomes about
        // −6.13.
        verticalVelocity += kGravity * dt * Vector3.down;

        // Update position based on velocity
        oldArrowTop = arrowTop;
        // Wind moves the tip but is kept out of the stored velocities, so it neither accumulates
        // nor turns the arrow.
        arrowTop += (verticalVelocity + horizontalVelocity + Singletons.gameManager.GetWindVelocity()) * dt;

        arrowDirection = (verticalVelocity + horizontalVelocity).normalized;
        // The transform sits one full length behind the tip along the flight direction.
        SetTransform(arrowTop - length * arrowDirection);
    }
    void OnDestroy()        // Name cannot be abbreviated to Destroy()!
    {
        // Runs on any destruction, including HitSky and the stuck timeout, so listeners get a
        // StopWatching when the arrow goes away.
        if( arrowFollowCamera)
        {
            lastCameraPosition = arrowFollowCamera.transform.position;
            lastCameraRotation = arrowFollowCamera.transform.rotation;
        }
        if( OnArrowEvent != null)
        {
            OnArrowEvent(this, new ArrowEvent(ArrowEvent.EType.StopWatching));
        }
    }
    private void PlayEffectForTarget(ArrowTarget arrowTarget, Vector3 hitPoint, Vector3 hitNormal)
    {
        // A material type without a case plays nothing, and Metal plays only a sound here, with no
        // sparks.
        switch (arrowTarget.GetMaterialType())
        {
			case ArrowTarget.HitSoundType.Wood:
                hitWoodSound.Play();
                PlayWoodEffect(hitPoint, hitNormal);
                break;

            case ArrowTarget.HitSoundType.Vibrate:
                hitVibrateSound.Play();
                break;

            case ArrowTarget.HitSoundType.Metal:
                hitMetalSound.Play();
                break;

            case ArrowTarget.HitSoundType.Water:
                hitWaterSound.Play();
                PlayWaterEffect(hitPoint, hitNormal);
                break;

            case ArrowTarget.HitSoundType.Grass:
                hitGrassSound.Play();
                break;
        }
    }

    private void PlayWaterEffect(Vector3 position, Vector3 hitNormal)
    {
        // kSplashDelta is negative, so the effect moves 0.02 units against the normal, and its up
        // axis is then turned to face along the normal.
        Vector3 splashPosition = position + hitNormal * kSplashDelta;
        sWaterSplashPrefab.transform.position = splashPosition;
        sWaterSplashPrefab.transform.rotation = Quaternion.FromToRotation(Vector3.up, hitNormal);
        sWaterSplashPrefab.gameObject.SetActive(true);
        ParticleEmitter[] emitters = sWaterSplashPrefab.GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter emitter in emitters)
        {
            // Clearing first restarts the shared effect and drops any particles left from an
            // earlier hit.
            emitter.ClearParticles();
            emitter.Emit();
        }
    }

    private void PlayWoodEffect(Vector3 position, Vector3 hitNormal)
    {
        Vector3 splashPosition = position + hitNormal * kSplashDelta;
        sWoodHitPrefab.transform.position = splashPosition;
        sWoodHitPrefab.transform.rotation = Quaternion.FromToRotation(Vector3.up, hitNormal);
        sWoodHitPrefab.gameObject.SetActive(true);
        ParticleEmitter[] emitters = sWoodHitPrefab.GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter emitter in emitters)
        {
            emitter.ClearParticles();
            emitter.Emit();
        }
    }

    private void PlayMetalEffect(Vector3 position, Vector3 hitNormal)
    {
        Vector3 splashPosition = position + hitNormal * kSplashDelta;
        sMetalHitPrefab.transform.position = splashPosition;
        sMetalHitPrefab.transform.rotation = Quaternion.FromToRotation(Vector3.up, hitNormal);
        sMetalHitPrefab.gameObject.SetActive(true);
        ParticleEmitter[] emitters = sMetalHitPrefab.GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter emitter in emitters)
        {
            emitter.ClearParticles();
            emitter.Emit();
        }
    }

    private void SetTransform(Vector3 arrowEnd)
    {
        _transform.position = arrowEnd;
        // LookAt aims the arrow along its flight, and the bowAngle roll is then reapplied about
        // that axis on every call.
        _transform.LookAt(arrowEnd + arrowDirection);
        _transform.RotateAround(_transform.position, _transform.forward, bowAngle);
    }

    public void Shoot(float force, Transform bowCameraTransform = null, float fov = 40, float bowAngle = 0)
    {
        this.bowAngle = bowAngle;
        // force scales the arrow's current forward axis, so the arrow must already be aimed. For
        // example, force 40 along (0, 0.6, 0.8) gives a horizontal part of (0, 0, 32) and a
        // vertical part of (0, 24, 0).
        Vector3 forwardVelocity = force * _transform.TransformDirection(Vector3.forward);
        horizontalVelocity = new Vector3(forwardVelocity.x, 0, forwardVelocity.z);
        verticalVelocity = new Vector3(0, forwardVelocity.y, 0);
        arrowDirection = forwardVelocity.normalized;
        ChangeToState(EState.Flying);
        // The tip goes one length ahead of the transform, and its launch position is kept for the
        // 110 unit range check.
        arrowTop = _transform.position + arrowDirection * length;
        startingLocation = arrowTop;

        // Setup smoke trail if enabled
        if (useSmokeTrail)
        {
            _transform.Find("Smoke Trail").gameObject.SetActive(true);
        }
        if (bowCameraTransform != null)
        {
            // A follow camera is spawned at the bow camera's pose only when that transform is
            // given.
            _camera = Instantiate(arrowFollowCameraPrefab, bowCameraTransform.position, bowCameraTransform.rotation) as GameObject;
            arrowFollowCamera = _camera.GetComponent<ArrowFollowCamera>();
            arrowFollowCamera.Follow(this);
        }

        flySound.Play();
    }

    /// <summary>
    /// Called by name through Invoke from CheckForHit.
    /// </summary>
    void TurnOffSmokeTrail()
    {
        _transform.Find("Smoke Trail").gameObject.SetActive(false);
    }
}
