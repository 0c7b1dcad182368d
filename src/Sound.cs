/*
 * Serializable settings for one named sound: clip, looping, volume from 0 to 1 and pitch from 0.1
 * to 3, plus a runtime AudioSource and fade flags hidden from the Inspector.
 */
using UnityEngine.Audio;
using System;
using UnityEngine;

[System.Serializable]

public class Sound
{
    public string name;

    public AudioClip clip;
    public bool loop;

    [HideInInspector]
    public AudioSource source;

    [Range(0f, 1f)]
    public float volume = 1f;

    [Range(.1f, 3f)]
    public float pitch = 1f;

    [HideInInspector]
    public bool isFading;

    [HideInInspector]
    public bool breakFade;
}
