/*
 * Makes a player position selectable from the overview camera and flies that camera into the
 * archer viewpoint there. While Idle, and only if the overview camera allows it, a click or a new
 * touch is cast as a ray against a sphere around the position. A hit reparents the overview
 * camera's transform here and tweens it to the viewpoint. OverviewCameraScript is told when
 * zooming starts, ends and reverses. ActivatePlayerControls hands control to ViewPointScript.
 * ZoomOutFrom restores the camera's original parent and either stays at the given pose or tweens
 * back to the pose saved when zooming in.
 */
using UnityEngine;
using System;

public class PlayerPositionScript : MonoBehaviour
{
    /// <summary>
    /// Update only reads input in Idle. ZoomedIn is set only by ActivatePlayerControls, so after a
    /// zoom-in tween the state stays ZoomingIn until that call.
    /// </summary>
    public enum EState {
        Idle,
        ZoomingIn,
        ZoomedIn,
        ZoomingOut
    }

    /// <summary>
    /// In this class these radii are only drawn as gizmos.
    /// </summary>
    public float maximumRadius;
    public float farRadius;
    public float midRadius;
    public float nearRadius;

    private Transform ownTransform;
    private Sphere selectSphere;
    private GameObject playerViewPoint;
    private GUIManager guiManager;
    /// <summary>
    /// Pose saved by ZoomIn and used by ZoomOutFrom to tween back.
    /// </summary>
    private Vector3 oldOverviewCameraPos;
    private Quaternion oldOverviewCameraRotation;
    private Transform overviewCameraSliderTransform;
    private Transform originalCameraParentTransform;
    private Transform viewPointTransform;
    private Transform cameraTransform;
    private GameObject overviewCameraObject;
    private Camera overviewCamera;
    private OverviewCameraScript overviewCameraScript;
    private ViewPointScript viewPointScript;
    private EState state;

    public ComputerArcher archer { get; set; }

    /// <summary>
    /// Turns the computer archer off and gives the viewpoint to the player.
    /// </summary>
    public void ActivatePlayerControls()
    {
        if (archer != null)
        {
            archer.Deactivate();
        }

        state = EState.ZoomedIn;
        viewPointScript.ActivatePlayerControl();
    }

    void Awake()
    {
        ownTransform = transform;
        // The 50-unit hit sphere is fixed at the position held during Awake and does not follow
        // later moves.
        selectSphere = new Sphere(ownTransform.position, 50);
        guiManager = Singletons.guiManager;
        overviewCameraScript = Singletons.overviewCameraScript;
        overviewCameraObject = overviewCameraScript.gameObject;
        overviewCameraSliderTransform = overviewCameraObject.transform;
        // Remembered so ZoomOutFrom can put the camera back under its original parent.
        originalCameraParentTransform = overviewCameraSliderTransform.parent;
        overviewCamera = overviewCameraObject.camera;
        viewPointTransform = transform.Find("ArcherViewPoint");
        cameraTransform = viewPointTransform.Find("Camera");
        viewPointScript = viewPointTransform.GetComponent<ViewPointScript>();
    }

    public void CenterView(Action onComplete)
    {
        viewPointScript.CenterView(onComplete);
    }

    private bool HasHitOnPlayerPosition(Vector2 position)
    {
        // The screen point gets z = 0 for the ray.
        Ray cameraRay = overviewCamera.ScreenPointToRay(new Vector3(position.x, position.y));
        Line overviewRay = new Line(cameraRay.origin, cameraRay.direction.normalized);
        return overviewRay.Intersect(selectSphere);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.black;
        Gizmos.DrawWireSphere(transform.position, maximumRadius);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, farRadius);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, midRadius);
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, nearRadius);
    }

    private void OnTouchBegan(int _fingerId, Vector2 position)
    {
        if (HasHitOnPlayerPosition(position))
        {
            ZoomIn();
        }
    }

    /// <summary>
    /// Kept as a no-op. The mouse path passes -1 as the tap count.
    /// </summary>
    private void OnTouchEnded(int _fingerId, Vector2 position, int tapCount)
    {
    }

    private void OnZoomedIn()
    {
        overviewCameraScript.OnZoomedIn();
    }

    private void OnZoomedOut()
    {
        state = EState.Idle;
        overviewCameraScript.OnZoomedOut();
    }

    /// <summary>
    /// With editor controls the left mouse button stands in for finger 0. Otherwise every touch
    /// that began this frame is tested for a hit.
    /// </summary>
    private void ProcessTouches()
    {
        if (guiManager.useEditorControls)
        {
            if (Input.GetMouseButtonDown(0))
            {
                OnTouchBegan(0, Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnTouchEnded(0, Input.mousePosition, -1);
            }
        }
        else
        {
            for (int i = 0, touchCount = Input.touchCount; i < touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Began)
                {
                    OnTouchBegan(touch.fingerId, touch.position);
                }
				else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
                    OnTouchEnded(touch.fingerId, touch.position, touch.tapCount);
				}
            }
        }
    }

    public void RestoreView(Action onComplete)
    {
        viewPointScript.RestoreView(onComplete);
    }

    /// <summary>
    /// Snaps the camera to the viewpoint at once, with no tween and no state change.
    /// </summary>
    public void TeleportTo()
    {
        overviewCameraSliderTransform.parent = transform;
        overviewCameraSliderTransform.position = cameraTransform.position;
        overviewCameraSliderTransform.rotation = viewPointTransform.rotation;
    }

    void Update()
    {
        switch (state)
        {
            case EState.Idle:
                if (overviewCameraScript.IsPlayerPositionInteractionAllowed())
                {
                    ProcessTouches();
                }
                break;
        }
    }

    public void ZoomIn()
    {
        if (archer != null)
        {
            archer.enabled = false;
        }

        // Reparenting first makes the tween's local targets relative to this transform. Unity
        // keeps the world pose on reparent, so the pose saved next is still the overview pose.
        overviewCameraSliderTransform.parent = ownTransform;
        overviewCameraScript.OnZoomIn(this);

        oldOverviewCameraPos = overviewCameraSliderTransform.position;
        oldOverviewCameraRotation = overviewCameraSliderTransform.rotation;

        // The distance is capped at 20 and scaled to at most 1.5 s, with a floor of 0.35 s. For
        // example, 10 units gives 0.75 s, 2 units gives 0.15 s (raised to 0.35 s), and 40 units
        // gives 1.5 s.
        float zoomDuration = Mathf.Max(0.35f, 1.5f * Mathf.Min(20, Vector3.Distance(overviewCameraSliderTransform.position, viewPointTransform.position)) / 20);

        // The target is the viewpoint position in this transform's space. The rotation is the
        // camera's rotation relative to the viewpoint.
        Go.to(overviewCameraSliderTransform, zoomDuration,
              new GoTweenConfig()
              .localPosition(transform.InverseTransformPoint(viewPointTransform.position))
              .localRotation(Quaternion.Inverse(viewPointTransform.rotation) * cameraTransform.rotation)
        .setEaseType(GoEaseType.SineIn)
        .onComplete((t) => {
            OnZoomedIn();
        }));

        state = EState.ZoomingIn;
    }

    /// <summary>
    /// Starts from the given pose with player control off. keepPosition ends the zoom-out at once
    /// at that pose. Otherwise a 0.6 s tween returns to the saved overview pose, and OnZoomedOut
    /// sets Idle when it completes.
    /// </summary>
    public void ZoomOutFrom(Vector3 position, Quaternion rotation, bool keepPosition = false)
    {
        overviewCameraObject.SetActive(true);
        overviewCameraSliderTransform.position = position;
        overviewCameraSliderTransform.rotation = rotation;
        overviewCameraScript.SetActiveCamera(null);
        viewPointScript.DeactivatePlayerControl();

        overviewCameraSliderTransform.parent = originalCameraParentTransform;

        if(keepPosition){
            overviewCameraSliderTransform.position = position;
            overviewCameraSliderTransform.rotation = rotation;
            OnZoomedOut();
        }
        else {
            Go.to(overviewCameraSliderTransform, 0.6f,
                  new GoTweenConfig()
                  .position(oldOverviewCameraPos)
                  .onComplete((t) => {
                OnZoomedOut();
            })
                  .setEaseType(GoEaseType.SineOut)
                  .eulerAngles(oldOverviewCameraRotation.eulerAngles)
            );
            state = EState.ZoomingOut;
        }
    }
}
