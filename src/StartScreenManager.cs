using UnityEngine;
using UnityEngine.SceneManagement;

public class StartScreenManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        AudioManager.Instance.PlayAmbienceOnly();
    }

    public void StartGame()
    {
        // The scene is loaded by name, so it must be called exactly "MainScreen" in the build
        // settings.
        SceneManager.LoadScene("MainScreen");
    }
}
