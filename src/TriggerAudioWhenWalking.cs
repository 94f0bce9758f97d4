/*
 * Plays the FMOD event at _walkAudioPath once at the object's position whenever another component
 * calls TriggerAudio.
 */
using FMODUnity;
using UnityEngine;

public class TriggerAudioWhenWalking : MonoBehaviour
{
    [EventRef]
    public string _walkAudioPath;

    public void TriggerAudio()
    {
        RuntimeManager.PlayOneShot(_walkAudioPath, transform.position);
    }
}
