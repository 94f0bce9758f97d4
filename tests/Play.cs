using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes on a fresh engine, as the game loads them, and reads what they show.
/// </summary>
public static class Play
{
    public static StringWriter Output;

    /// <summary>
    /// Returns after the loading frame, before the scene's Start; with skipOpening, after the
    /// level's Start with DEBUGSKIP set.
    /// </summary>
    public static void Load(string scene, bool skipOpening = false)
    {
        Host.Reset();
        Scenes.Register();
        Console.SetOut(Output = new StringWriter());
        SceneManager.LoadScene(scene);
        Host.Frame();
        if (skipOpening)
        {
            Host.Set(Find<MonoBehaviour>(scene), "DEBUGSKIP", true);
            Host.Frame();
        }
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static void Trigger(string name) => GameObject.Find(name).SendMessage("OnTriggerEnter2D");

    public static string Scene => SceneManager.GetActiveScene().name;

    public static string Subtitle => GameObject.FindObjectOfType<Text>().text;

    public static void Heard(string subtitle) => Assert.Contains("[Text] " + subtitle + Environment.NewLine, Output.ToString());

    /// <summary>
    /// From the end of Level02's opening, the platform of that side is shown, and still while its
    /// monolog plays.
    /// </summary>
    public static GameObject ShowPlatform(string side)
    {
        Load("Level02");
        Host.Run(3.7f);
        Trigger(side + "TriggerPlatform");
        Host.Run(2.5f);
        return GameObject.Find(side + "Platform");
    }

    /// <summary>
    /// Sends each trigger in turn, giving its monolog time to end, and checks what it said.
    /// </summary>
    public static void Narration(string scene, params (string trigger, int monolog)[] steps)
    {
        foreach ((string trigger, int monolog) in steps)
        {
            Trigger(trigger);
            Host.Run(2.5f);
            Heard($"{scene} #{monolog}");
        }
    }
}
