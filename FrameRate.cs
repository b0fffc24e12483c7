using UnityEngine;

public class FrameRate : MonoBehaviour {

	public int targetFrameRate = -1; // 30, 60 - Setting targetFrameRate to -1 means the game will run at a platform default value 

	void Awake() {
		// Set once at Awake; -1 keeps the platform default rate.
		Application.targetFrameRate = targetFrameRate;
	}
	
}
