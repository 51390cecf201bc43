/*
 * Waits splash_duration seconds, then starts loading forward_level asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class Splashscreen : MonoBehaviour
{
    public float splash_duration;
    public string forward_level;

    // Use this for initialization
    void Start()
    {
        Invoke("Forward", splash_duration);
    }

    void Forward()
    {
        SceneManager.LoadSceneAsync(forward_level);
    }
}
