/*
 * Loads the scene named in nextLevel when the object is used.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class End_level : MonoBehaviour
{
    public string nextLevel;

    void OnUse()
    {
        SceneManager.LoadScene(nextLevel);
    }
}
