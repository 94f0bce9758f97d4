/*
 * Loads the Level01 scene when LoadFirstLevel is called from outside.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLevel : MonoBehaviour
{
    public void LoadFirstLevel()
    {
        SceneManager.LoadScene("Level01");
    }
}
