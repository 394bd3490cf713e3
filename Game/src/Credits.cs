/*
 * Returns to the scene at build index 0 on any key press.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Credits : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        if (Input.anyKeyDown)
            SceneManager.LoadScene(0);
    }
}
