using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 
/// Plays a looping sound with some random pitch variation so it does not sound repetitive,
/// optionally fading it in when it starts or is enabled again.
/// 
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SpatialSoundManager : MonoBehaviour
{
    private AudioSource audio;
    [SerializeField] private bool fadeOnAwake;
    [SerializeField] private int soundFrequency = 48000; // 48khz
    [SerializeField] private float pitchVariance = 0.2f;
    private float startVolume;
    bool hasStarted;
    // Start is called before the first frame update
    void Start()
    {
        audio = GetComponent<AudioSource>();
        // Volume is saved before it is zeroed, so fades and stops return to the inspector value.
        startVolume = audio.volume;
        int rIndex = UnityEngine.Random.Range(soundFrequency / 8, soundFrequency / 4);
        // A base pitch of 1.0 with variance 0.2 gives a pitch between 0.8 and 1.2.
        audio.pitch = UnityEngine.Random.Range(audio.pitch - pitchVariance, audio.pitch + pitchVariance);
        audio.volume = 0.0f;
        audio.Play();
        hasStarted = true;
        if (fadeOnAwake)
        {
            FadeToVolume(startVolume, 0.5f, false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void OnEnable()
    {
        // hasStarted matters because OnEnable runs before Start on the first enable, when audio is
        // still unassigned. The sound restarts only if it had stopped.
        if (hasStarted && fadeOnAwake && !audio.isPlaying)
        {
            audio.Play();
            FadeToVolume(startVolume, 0.5f, false);
        }
    }
    void OnDisable()
    {
        if (hasStarted)
        {

        }
    }
    public void FadeToVolume(float volume, float fadeOutTime, bool stopAfter)
    {
        StartCoroutine(FadeVolumeTo(volume, fadeOutTime, stopAfter));
    }
    private IEnumerator FadeVolumeTo(float volume, float fadeOutTime, bool stopAfter)
    {
        float originalVolume = audio.volume;
        float currentVolume = originalVolume;
        for (float t = 0; t <= fadeOutTime; t += Time.deltaTime)
        {
            currentVolume = Mathf.Lerp(originalVolume, volume, Mathf.Min(1, t / fadeOutTime));
            audio.volume = currentVolume;
            yield return null;
        }
        audio.volume = volume;
        if (stopAfter)
        {
            // The volume is reset after the fade so the next Play starts at the original level
            // instead of the faded one.
            audio.volume = startVolume;
            audio.Stop();
        }
    }

}
