/*
 * Lets Dialogue System Lua start a walk measurement: while measuring, each frame adds horizontal
 * and vertical axis input to walk_distance, and reaching walk_target starts the "Treatment Begin"
 * conversation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using PixelCrushers.DialogueSystem;

public class MeasureWalking : MonoBehaviour {
	
	public float walk_distance;
	public float walk_target;

	bool isMeasuring = false;

	public string nextLevel;

	public void StartNextLevel(){
		// Loads nextLevel five seconds later, by calling the method named Loading.
		Invoke("Loading", 5);
	}

	void Loading()
	{
		SceneManager.LoadScene (nextLevel);
	}

	private void OnEnable() {
		Lua.RegisterFunction("StartMeasuring", this, typeof(MeasureWalking).GetMethod("StartMeasuring"));
		Lua.RegisterFunction("StartNextLevel", this, typeof(MeasureWalking).GetMethod("StartNextLevel"));
	}

	private void OnDisable() {
		Lua.UnregisterFunction("StartMeasuring");
		Lua.UnregisterFunction("StartNextLevel");
	}

	public void StartMeasuring()
	{
		isMeasuring = true;
	}

	void Progress () {
		DialogueManager.StartConversation ("Treatment Begin");
		// Clearing the flag stops the conversation from restarting each frame.
		isMeasuring = false;
	}

	void Update () {
		if (isMeasuring) {
			var Horizontal = Input.GetAxis("Horizontal");
			var Vertical = Input.GetAxis("Vertical");
			// Axis input runs from -1 to 1, so moving left or down lowers the total.
			walk_distance = walk_distance+Horizontal;
			walk_distance = walk_distance+Vertical;
			print(walk_distance);
			if(walk_distance >= walk_target)
			{
				Progress();
			}
		}
	}
}
