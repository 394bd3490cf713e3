/*
 * Plays the game-over clip as music when the scene starts and returns to build index 0 on any key
 * press.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverSequence : MonoBehaviour
{
    [SerializeField] private AudioClip _gameOverClip;

    void Start()
    {
        AudioController.instance.PlayMusic(_gameOverClip, false, true);
    }

    void Update()
    {
        if (Input.anyKeyDown)
            SceneManager.LoadScene(0);
    }
}
