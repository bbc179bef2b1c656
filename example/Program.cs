using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// Does Unity's part: registers the scenes, loads StartMenu and feeds the commands read from
// standard input (wait, click, key, stick, drag, show) until the input ends or the game quits.
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("StartMenu");
        Host.Frame();
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            Commands.Run(line);
        }
        PlayerPrefs.Save();
    }
}
