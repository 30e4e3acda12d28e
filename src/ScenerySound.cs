/*
 * Enables the SoundSource only while the main camera is within maxDistance of this object's
 * Awake-time position. Squared distances are compared, so a maxDistance of 32 is checked as 1024,
 * with no square root.
 */
using UnityEngine;

public class ScenerySound : MonoBehaviour
{
    public float maxDistance = 32;
    private SoundSource soundSource;
    private Vector3 pos;
    private float maxDistanceSquared;

    void Awake()
    {
        soundSource = GetComponent<SoundSource>();
        pos = transform.position;
    }

    void Start()
    {
        soundSource.maxDistance = maxDistance;
        maxDistanceSquared = maxDistance * maxDistance;
    }

    void Update()
    {
        var sqrDistance = (pos - Camera.main.transform.position).sqrMagnitude;
        soundSource.enabled = sqrDistance < maxDistanceSquared;
    }
}
