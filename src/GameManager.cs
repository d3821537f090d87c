/*
 * Exposes the player and the canvases through the static Instance, starts the game music on Start,
 * and restarts by reloading the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public PlayerController player;
    public Canvas gameStartCanvas;
    public Canvas gameOverCanvas;
    public static GameManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        AudioManager.Instance.PlayGameMusic();
    }

    public void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
