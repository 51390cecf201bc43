/*
 * Switches a particle system's start colour between two colours set in the Inspector and records
 * which one is active; Corrupt and Uncorrupt can be called repeatedly and in any order.
 */
using UnityEngine;

public class change_colour_on_select : MonoBehaviour {
    public Color corrupt_colour;
    public Color uncorrupt_colour;
    public ParticleSystem flames;
    bool isCorrupted = false;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Corrupt()
    {
        flames.startColor = corrupt_colour;
        isCorrupted = true;
    }

    public void Uncorrupt()
    {
        flames.startColor = uncorrupt_colour;
        isCorrupted = false;
    }

}
