/*
 * Plays the closing music clip when the scene starts, then loads the scene at build index 0 on any
 * key press.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Endgame : MonoBehaviour
{
    [SerializeField] private AudioClip _ThankYouForPlayingSong;

    void Start()
    {
        AudioController.instance.PlayMusic(_ThankYouForPlayingSong, false, true);
    }

    void Update()
    {
        if (Input.anyKeyDown)
            SceneManager.LoadScene(0);
    }
}
