/*
 * Loads Main and runs one frame so the pending load takes effect, then reads standard input line
 * by line. Each line is split on spaces, and blank lines or lines starting with # are ignored. The
 * rest goes to Play, which maps the first word to a Host call or an object lookup. A line that
 * fails to parse is reported and skipped, so one bad command never ends the run.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

// Does the Unity editor's part: loads Main, then plays the game from one command a line.
Scenes.Register();
SceneManager.LoadScene("Main");
Host.Frame();

string line;
// The loop ends at end of input, or when the game has quit: Escape calls Application.Quit, which
// clears isPlaying here.
while (Application.isPlaying && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith("#"))
    {
        continue;
    }
    try
    {
        Play(words);
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
    {
        Console.WriteLine($"Skipped '{line}': {e.Message}");
    }
}

static void Play(string[] words)
{
    switch (words[0])
    {
        case "wait":
            Host.Run(Number(words[1]));
            break;
        case "axis":
            Host.SetAxis("Horizontal", Number(words[1]));
            break;
        case "key":
            Host.Press(Enum.Parse<KeyCode>(words[1]));
            break;
        case "send":
            Find(words[1]).SendMessage(words[2]);
            break;
        case "collide":
            Host.Collide(Find(words[1]), Find(words[2]), new Vector2(Number(words[3]), Number(words[4])));
            break;
        case "apart":
            Host.Separate(Find(words[1]), Find(words[2]));
            break;
        case "look":
            Transform transform = Find(words[1]).transform;
            // Only the z angle is printed, because the game turns objects in 2D.
            Console.WriteLine($"{words[1]}: position {transform.position}, rotation {transform.rotation.eulerAngles.z.ToString("F2", CultureInfo.InvariantCulture)}, scale {transform.localScale}");
            break;
        default:
            throw new ArgumentException("unknown command");
    }
}

// Parsing with the invariant culture means "0.5" reads the same under any system locale.
static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException($"no active object {name}");
