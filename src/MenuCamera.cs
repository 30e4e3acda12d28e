/*
 * On device builds, keeps the light found by name under this camera's grandparent switched on only
 * while this camera renders; in the editor and web player the light is left as it is.
 */
using UnityEngine;

public class MenuCamera : MonoBehaviour {

    private GameObject lightGO;

    void Awake ()
    { 
        lightGO = MiscUtilities.FindInChildren(transform.parent.parent.gameObject, "MenuLight");
        if (!Application.isWebPlayer && !Application.isEditor)
        {
            lightGO.SetActive (false);
        }
    }
    void OnPostRender()
    {
        if (!Application.isWebPlayer && !Application.isEditor)
        {
            lightGO.SetActive(false);
        }
    }

    void OnPreRender()
    {
        if (!Application.isWebPlayer && !Application.isEditor)
        {
            lightGO.SetActive(true);
        }
    }
}
