/*
 * Plays numbered monologs. Each line is sent to the DialogCanvas and its FMOD event played as a
 * one-shot, then the coroutine waits that line's duration. One current monolog is tracked, and
 * only a higher priority interrupts it. The optional callback runs after the last line. The canvas
 * and EventSystem are found or instantiated on Awake and again after every scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogManager : MonoBehaviour
{
    /// <summary>
    /// The numeric values let TriggerMonolog compare priorities with &lt; and &gt;.
    /// </summary>
    public enum Priority
    {
        VeryLow = 10,
        Low = 20,
        Normal = 30,
        High = 40,
        VeryHigh = 50
    }

    [System.Serializable]
    public class Monolog
    {
        public MonologLine[] lines;
        public Priority priority;
    }

    [System.Serializable]
    public class MonologLine
    {
        [TextArea(5, 5)]
        public string MessageText;
        [FMODUnity.EventRef]
        public string MessageAudio;
        public bool hasDuration;
        public float duration;
    }

    public DialogCanvas dialogCanvasPrefab;
    public EventSystem eventManagerPrefab;
    public Monolog[] monologs;

    private DialogCanvas canvas;
    private EventSystem eventManager;
    private Monolog currentMonolog;
    private System.Action callback;

    private static DialogManager _instance;
    public static DialogManager instance
    {
        get
        {
            // Logs an error but still returns null when no manager has run Awake.
            if (_instance == null)
            {
                Debug.LogError("No dialog manager found!!! Add the DialogManager prefab to the scene.");
            }
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    void Awake()
    {
        // Re-running the check on each loaded scene replaces a canvas or EventSystem that was
        // destroyed with the previous scene.
        SceneManager.sceneLoaded += OnSceneLoaded;
        VerifyPrefabsExist();
        _instance = this;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        VerifyPrefabsExist();
    }

    private void VerifyPrefabsExist()
    {
        if (canvas == null)
        {
            canvas = GameObject.FindObjectOfType<DialogCanvas>();
        }

        if (canvas == null)
        {
            canvas = Instantiate<DialogCanvas>(dialogCanvasPrefab);
        }

        if (eventManager == null)
        {
            eventManager = GameObject.FindObjectOfType<EventSystem>();
        }

        if (eventManager == null)
        {
            eventManager = Instantiate<EventSystem>(eventManagerPrefab);
        }
    }

    public bool TriggerMonolog(int index, System.Action cb = null)
    {
        if (monologs.Length <= index)
        {
            Debug.LogError("Monolog not found");
            return false;
        }

        // Example: with a Normal (30) monolog running, a High (40) request clears currentMonolog
        // and starts. A Low (20) or equal-priority request only logs and is dropped, yet the
        // method still returns true.
        if (currentMonolog != null)
        {
            if (currentMonolog.priority < monologs[index].priority)
            {
                Debug.LogWarning("Starting monolog with higher priority than current monolog!");
                currentMonolog = null;
            } else if (currentMonolog.priority > monologs[index].priority)
            {
                Debug.LogWarning("Attempted to start monolog with lower priority...");
            } else
            {
                Debug.LogError("Attempting to start monolog with same priority. I don't know what to do about that...");
            }
        }

        if (currentMonolog == null)
        {
            // The interrupted monolog's callback is overwritten and its coroutine stopped, so that
            // callback never runs.
            callback = cb;
            StopAllCoroutines();
            StartCoroutine("DisplayMonolog", monologs[index]);
        }

        return true;
    }

    private IEnumerator DisplayMonolog (Monolog monolog)
    {
        currentMonolog = monolog;
        int i = 0;
        while (i < monolog.lines.Length)
        {
            canvas.ShowText(monolog.lines[i].MessageText);
            FMODUnity.RuntimeManager.PlayOneShot(monolog.lines[i].MessageAudio, transform.position);
            // Each line stays for its duration in seconds, whatever the length of its audio.
            yield return new WaitForSeconds(monolog.lines[i].duration);
            i++;
        }

        currentMonolog = null;
        // currentMonolog is cleared first so the callback can start any monolog. HideText only
        // sets the target alpha to zero, which a new monolog's SwapText also does before fading
        // back in.
        if (callback != null)
        {
            callback();
        }
        canvas.HideText();
    }
}
