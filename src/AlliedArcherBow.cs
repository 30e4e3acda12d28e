/*
 * Poses a bow every frame from a single drawing flag. While the bow is drawn, the bend animation
 * follows the distance between the arrow hand and the bow, and the string's middle point follows
 * the hand. Otherwise the bow is unbent and the string is straight. Draw, Shoot and OnUndrawn only
 * set the flag and play sounds, and LateUpdate applies it. SetArrowHandTransform must be called
 * before Draw, because drawing reads the hand's position.
 */
using UnityEngine;

public class AlliedArcherBow : MonoBehaviour
{
    private BowEndData bowEndData;
    private LineRenderer stringRenderer;
    private SoundSource drawSound;
    private SoundSource releaseSound;
    private Animation bowBendAnimation;
    private AnimationState bowBendAnimationState;
    private Transform arrowHandTransform;

    // State
    private bool isDrawingBow;

    void Awake()
    {
        bowBendAnimation = transform.Find("Bow").animation;
        bowBendAnimation.wrapMode = WrapMode.ClampForever;
        bowBendAnimationState = bowBendAnimation["Take 001"];
        bowBendAnimationState.wrapMode = WrapMode.ClampForever;
        bowBendAnimationState.enabled = false;

        bowEndData = gameObject.GetComponent<BowEndData>();
        stringRenderer = GetComponent<LineRenderer>();
        drawSound = transform.Find("DrawSound").GetComponent<SoundSource>();
        releaseSound = transform.Find("ReleaseSound").GetComponent<SoundSource>();
    }

    public void Draw()
    {
        isDrawingBow = true;
        drawSound.Play();
    }

    void LateUpdate()
    {
        UpdateBow();
        UpdateBowString();
    }

    public void OnUndrawn()
    {
        isDrawingBow = false;
    }

    public void SetArrowHandTransform(Transform arrowHandAttach)
    {
        arrowHandTransform = arrowHandAttach;
    }

    public void Shoot()
    {
        isDrawingBow = false;
        releaseSound.Play();
    }

    private void UpdateBow()
    {
        if (isDrawingBow)
        {
            float length = (arrowHandTransform.position - transform.position).magnitude;
            // Bend grows with draw length: a hand 2 units from the bow gives 0.4, and from 4.95
            // units on the value stays at 0.99, just short of the clip's end.
            bowBendAnimationState.normalizedTime = Mathf.Min(0.99f, 0.2f * length);
        }
        else
        {
            bowBendAnimationState.normalizedTime = 0;
        }
        // The state is enabled only around Sample, so the pose is set by hand for this frame and
        // never plays on by itself.
        bowBendAnimationState.enabled = true;
        bowBendAnimation.Sample();
        bowBendAnimationState.enabled = false;
    }

    private void UpdateBowString()
    {
        stringRenderer.SetPosition(0, bowEndData.stringLeftAttach.position);
        if (isDrawingBow)
        {
            stringRenderer.SetPosition(1, arrowHandTransform.position);
        }
        else
        {
            // Undrawn, the middle point sits halfway between the two attach points, which keeps
            // the three-point string straight.
            stringRenderer.SetPosition(1, 0.5f * (bowEndData.stringLeftAttach.position + bowEndData.stringRightAttach.position));
        }
        stringRenderer.SetPosition(2, bowEndData.stringRightAttach.position);
    }

}
