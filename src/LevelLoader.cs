/*
 * Public methods that load a scene by name or by build-settings index.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class LevelLoader : MonoBehaviour
{
	public void LoadLevelByName(string name)
    {
        SceneManager.LoadScene(name);
    }

    public void LoadLevelByNumber(int num)
    {
        SceneManager.LoadScene(num);
    }
}
