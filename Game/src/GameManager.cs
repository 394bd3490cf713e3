/*
 * Moves through the scenes named in LevelListNames and sends the game to the win or game-over
 * scene, loading each by name from the scenes folder. CurrentLevel is static, so it survives scene
 * loads, and both outcomes reset it to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;


public class GameManager : Singleton<GameManager>
{
    public static int CurrentLevel { get; set; }
    public List<string> LevelListNames;
    public string GameOverSceneName;
    public string WinSceneName;
    public void LevelWon()
    {
        CurrentLevel++;
        // With three names, winning at index 2 makes it 3, so the win scene loads.
        if (CurrentLevel >= LevelListNames.Count())
        {
            CurrentLevel = 0;
            SceneManager.LoadScene("scenes/"+WinSceneName);
        }
        else
            SceneManager.LoadScene("scenes/" +LevelListNames.ElementAt(CurrentLevel));
    }

    public void GameOver()
    {
        CurrentLevel = 0;
        SceneManager.LoadScene("scenes/" + GameOverSceneName);
    }
}
