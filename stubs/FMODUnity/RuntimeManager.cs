// Stand-in for FMOD for Unity: a sound is printed as [FMOD] with where it plays.
using System;
using UnityEngine;

namespace FMODUnity
{
    public class EventRefAttribute : Attribute
    {
    }

    public static class RuntimeManager
    {
        public static void PlayOneShot(string path, Vector3 position) => Console.WriteLine($"[FMOD] {path} at {position}");
    }
}
