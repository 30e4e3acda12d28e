/*
 * Floating score label. Its properties must be set before Start. It fades in over half of
 * growDuration while growing to largeScale. It then fades its alpha to fadeOutEndValue over
 * fadeOutTime while shrinking, and destroys itself when the fade ends. Every frame it turns to
 * face the main camera and rises at risingSpeed.
 */
using UnityEngine;

public class ScoreText : MonoBehaviour
{
    public string text { get; set; }
    public float risingSpeed { get; set; }
    public float growDuration { get; set; }
    public float fadeOutTime { get; set; }
    public float largeScale { get; set; }
    public float smallScale { get; set; }
    public float fadeOutEndValue { get; set; }

    private Transform textMeshTransform;
    private TextMesh textMesh;

    private void Awake()
    {
        textMeshTransform = transform.Find("TextMesh");
        textMesh = textMeshTransform.GetComponent<TextMesh>();
    }

    private void FacePlayer()
    {
        // LookAt points the label's forward axis at the camera.
        transform.LookAt(Camera.main.transform);
    }

    private void LateUpdate()
    {
        FacePlayer();
        transform.Translate(Vector3.up * Time.deltaTime * risingSpeed);
    }

    private void OnDestroy()
    {
        Go.killAllTweensWithTarget(textMeshTransform);
    }

    private void OnFadeOutFinished()
    {
        Go.killAllTweensWithTarget(textMeshTransform);
        Destroy(gameObject);
    }

    private void OnGrowFinished()
    {
        Color c = textMeshTransform.renderer.material.color;
        Color endColor = new Color(c.r, c.g, c.b, fadeOutEndValue);

        Go.to(textMeshTransform, fadeOutTime, new GoTweenConfig().materialColor(endColor).onComplete((t) => { OnFadeOutFinished(); }));
        // The shrink lasts twice the fade, so with a fadeOutTime of 1 the object is destroyed at 1
        // s, halfway through the shrink. The tween kill stops the remainder.
        Go.to(textMeshTransform, fadeOutTime * 2, new GoTweenConfig().scale(smallScale));
    }

    private void Start()
    {
        textMesh.text = text;

        // start transparent
        Color c = textMeshTransform.renderer.material.color;
        textMeshTransform.renderer.material.color = new Color(c.r, c.g, c.b, 0);

        // fade in complete by growDuration
        Go.to(textMeshTransform, growDuration * 0.5f, new GoTweenConfig().materialColor(c));
        Go.to(textMeshTransform, growDuration, new GoTweenConfig().scale(largeScale).onComplete((t) => { OnGrowFinished(); }));

        FacePlayer();
    }
}
