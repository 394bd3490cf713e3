using UnityEngine;
using UnityEngine.SceneManagement;

public class Credits : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        if (Input.anyKey)
            SceneManager.LoadScene(0);
    }
}
