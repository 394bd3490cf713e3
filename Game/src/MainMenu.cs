using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // C is tested first because it would also satisfy anyKeyDown below.
        if (Input.GetKeyDown(KeyCode.C))  // Controlla se il tasto C viene premuto
        {
            SceneManager.LoadScene("Scenes/Credits"); // Carica la scena "Credits" 
        }
        else if (Input.anyKeyDown)
        {
            // Scene at build index 1.
            SceneManager.LoadScene(1);
        }
    }
}
