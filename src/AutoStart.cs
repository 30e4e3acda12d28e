using UnityEngine;

public class AutoStart : MonoBehaviour
{

    private void Start()
    {
        // Only when no StartupManager object is in the scene. This object removes itself either
        // way, so this runs once.
        if (GameObject.Find("StartupManager") == null)
        {
            // Startup manager has not been run, so start game manually
            GameObject cameraObject = Singletons.overviewCameraScript.GetComponentInChildren<Camera>().gameObject;
            cameraObject.GetComponent<AudioListener>().enabled = true;
            Singletons.gameManager.ChooseGameMode();
        }
        Destroy(gameObject);
    }
}
