/*
 * Sets the Animator's "Enter" trigger whenever any collider enters this object's trigger.
 */
using UnityEngine;

public class StartAnimation : MonoBehaviour {

	void OnTriggerEnter(Collider col)
	{
		GetComponent<Animator> ().SetTrigger ("Enter");
	}
	
}
