/*
 * Holds the string attach points of the active bow model, found by handedness, and the draw
 * distance that counts as zero extension.
 */
using UnityEngine;

public class BowEndData : MonoBehaviour 
{
    public float zeroExtension { get; private set;}
    
    public Transform stringLeftAttach { get; private set; }
    public Transform stringRightAttach { get; private set; }

    public void InitializeWithBow (bool isRightHanded)
    {
        GameObject bow = transform.Find (isRightHanded ? "Bow" : "BowLeft").gameObject;
        stringLeftAttach = MiscUtilities.FindInChildren(bow, "LeftStringAttach").transform;
        stringRightAttach = MiscUtilities.FindInChildren(bow, "RightStringAttach").transform;
    }
    /// <summary>
    /// Defaults to the right-handed bow only if BowControls.Awake has not already chosen one.
    /// </summary>
    void Start () 
    {
        if (stringLeftAttach == null)
        {
            InitializeWithBow (true);
        }
        zeroExtension = 0.0307f;
    }
}
