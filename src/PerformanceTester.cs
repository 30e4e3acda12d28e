/*
 * Switches up to six scene objects and the scene fog from the seven check flags of the network
 * manager. When connected, Awake applies the current values at once. It subscribes to the change
 * events whenever the manager exists, so later changes are applied too. Handler n sets array
 * element n-1 only if the array is long enough, and the seventh handler sets the fog.
 */
using UnityEngine;

public class PerformanceTester : MonoBehaviour {
	
	/// <summary>
	/// Entries 0 to 5 follow checks 1 to 6; any entries past the sixth are never touched.
	/// </summary>
	public GameObject[] toggleAbles;
	
	#region AppDelegate methods
	
	void Awake() {
		ConnectionGUI networkManager = Singletons.networkManager;
		// Without a network manager nothing is applied or subscribed, and the objects keep their
		// scene state.
		if (networkManager) {
			if (networkManager.IsConnected()) {
				// Length checks let the array hold fewer than six entries.
				if (toggleAbles.Length > 0) {
					toggleAbles[0].SetActive(networkManager.check1Value);
				}
				if (toggleAbles.Length > 1) {
					toggleAbles[1].SetActive(networkManager.check2Value);
				}
				if (toggleAbles.Length > 2) {
					toggleAbles[2].SetActive(networkManager.check3Value);
				}
				if (toggleAbles.Length > 3) {
					toggleAbles[3].SetActive(networkManager.check4Value);
				}
				if (toggleAbles.Length > 4) {
					toggleAbles[4].SetActive(networkManager.check5Value);
				}
				if (toggleAbles.Length > 5) {
					toggleAbles[5].SetActive(networkManager.check6Value);
				}
				// Fog follows check 7 whatever the array length.
				RenderSettings.fog = networkManager.check7Value;
			}
			// Subscribed even when not connected, so values that change later still reach the
			// objects.
			networkManager.onCheck1Changed += OnNetworkCheck1Changed;
			networkManager.onCheck2Changed += OnNetworkCheck2Changed;
			networkManager.onCheck3Changed += OnNetworkCheck3Changed;
			networkManager.onCheck4Changed += OnNetworkCheck4Changed;
			networkManager.onCheck5Changed += OnNetworkCheck5Changed;
			networkManager.onCheck6Changed += OnNetworkCheck6Changed;
			networkManager.onCheck7Changed += OnNetworkCheck7Changed;
		}
	}
	
	#endregion
	
	void OnNetworkCheck1Changed(bool checkValue) {
		if (toggleAbles.Length > 0) {
			toggleAbles[0].SetActive(checkValue);
		}
	}
	
	void OnNetworkCheck2Changed(bool checkValue) {
		if (toggleAbles.Length > 1) {
			toggleAbles[1].SetActive(checkValue);
		}
	}
	
	void OnNetworkCheck3Changed(bool checkValue) {
		if (toggleAbles.Length > 2) {
			toggleAbles[2].SetActive(checkValue);
		}
	}
	
	void OnNetworkCheck4Changed(bool checkValue) {
		if (toggleAbles.Length > 3) {
			toggleAbles[3].SetActive(checkValue);
		}
	}
	
	void OnNetworkCheck5Changed(bool checkValue) {
		if (toggleAbles.Length > 4) {
			toggleAbles[4].SetActive(checkValue);
		}
	}
	
	void OnNetworkCheck6Changed(bool checkValue) {
		if (toggleAbles.Length > 5) {
			toggleAbles[5].SetActive(checkValue);
		}
	}
	
	void OnNetworkCheck7Changed(bool checkValue) {
		RenderSettings.fog = checkValue;
	}
}
