/*
 * Lets Dialogue System Lua turn off one of this object's colliders, chosen by index in
 * GetComponents order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using PixelCrushers.DialogueSystem;

public class disable_n_collider : MonoBehaviour {
	
	public int collider_to_disable;
	 
	private void OnEnable() {
		Lua.RegisterFunction("DisableCollider", this, typeof(disable_n_collider).GetMethod("DisableCollider"));
	}

	private void OnDisable() {
		Lua.UnregisterFunction("DisableCollider");
	}

	public void DisableCollider()
	{
		// An index past the collider count throws.
		GetComponents<Collider> () [collider_to_disable].enabled = false;
	}
}
