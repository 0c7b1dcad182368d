/*
 * Keeps a named set of sounds, gives each its own AudioSource at Awake, and plays, stops and fades
 * them by name. Every lookup searches the sounds array by name. An unknown name makes Array.Find
 * return null, and the member access after it throws. The playing dictionary records only sounds
 * started through PlayToStop, so Stop and IsPlaying act on those alone. A fade with stopAfter
 * removes its sound from that dictionary. Fades run as coroutines on this component and share the
 * isFading and breakFade flags of each Sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public Sound[] sounds;
    Dictionary<string, Sound> playing = new Dictionary<string, Sound>();
    /// <summary>
    /// Sources are built in Awake so they exist before Start methods call Play.
    /// </summary>
    void Awake()
    {
        foreach(Sound s in sounds){
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
        }
    }

    public Sound Play(string name){
        Sound s = Array.Find(sounds, sound => sound.name == name);
        s.source.Play();
        return s;
    }
    public Sound Play(string name, float pitch){
        Sound s = Array.Find(sounds, sound => sound.name == name);
        s.source.pitch = pitch;
        s.source.Play();
        return s;
    }
    public Sound Play(string name, float pitch, float volume){
        Sound s = Array.Find(sounds, sound => sound.name == name);
        // -1 for either argument keeps the source's current value; the values set here stay on the
        // source for later calls to Play.
        if(pitch == -1){
            pitch = s.source.pitch;
        }
        if(volume == -1){
            volume = s.source.volume;
        }
        s.source.pitch = pitch;
        s.source.volume = volume;
        s.source.Play();
        return s;
    }
    public void PlayToStop(string name){
        Sound s = Play(name);
        // Dictionary.Add throws if the name is already recorded, unlike the pitch overload, which
        // skips it.
        playing.Add(name, s);
    }
    public void PlayToStop(string name, float pitch){
        if(!playing.ContainsKey(name)){
            Sound s = Play(name, pitch);
            playing.Add(name, s);
        }
        
    }
    public void Stop(string name){
        if(playing.ContainsKey(name)){
            Sound s = playing[name];
            s.source.Stop();
            playing.Remove(name);
        }
    }
    public bool IsPlaying(string name){
        // Reflects only the dictionary, not whether the AudioSource is still sounding.
        return playing.ContainsKey(name);
    }
    public AudioSource getSound(string name){
        Sound s = Array.Find(sounds, sound => sound.name == name);
        return s.source;
    }
    public float getVolume(string name){
        Sound s = Array.Find(sounds, sound => sound.name == name);
        return s.source.volume;
    }
    public Sound SetVolume(string name, float volume){
        Sound s = Array.Find(sounds, sound => sound.name == name);
        // Writes both the stored Sound volume and the live source.
        s.source.volume = s.volume = volume;
        return s;
    }
    public void FadeToVolume(string name, float volume, float fadeOutTime){
        StartCoroutine(FadeVolumeTo(name, volume, fadeOutTime, false));
    }
    public void FadeToVolume(string name, float volume, float fadeOutTime, bool stopAfter){
        StartCoroutine(FadeVolumeTo(name, volume, fadeOutTime, stopAfter));
    }
    private IEnumerator FadeVolumeTo(string name, float volume, float fadeOutTime, bool stopAfter)
    {
        bool dontBreakThisFade = false;
        if(stopAfter && playing.ContainsKey(name)){
            playing.Remove(name);
        }
        Sound s = Array.Find(sounds, sound => sound.name == name);
        AudioSource audioS = s.source;
        float audioSOriginalVol = audioS.volume;
        // A fade already running on this sound is told to break at its next frame, and
        // dontBreakThisFade makes the new fade ignore that flag.
        if(s.isFading){
            s.breakFade = true;
            dontBreakThisFade = true;
        }
        s.isFading = true;
        float originalVolume = audioS.volume;
        float currentVolume = originalVolume;
        for (float t = 0; t <= fadeOutTime; t += Time.deltaTime)
        {
            if(s.breakFade && !dontBreakThisFade){
                break;
            }
            // Linear, so fading from 1 to 0 over 1.5 s gives 0.5 at t = 0.75 s.
            currentVolume = Mathf.Lerp(originalVolume, volume, Mathf.Min(1, t / fadeOutTime));
            audioS.volume = currentVolume;
            yield return null;
        }
        bool interrupted = s.breakFade && !dontBreakThisFade;
        // A broken fade keeps its last volume, clears breakFade and leaves isFading set for the
        // fade that took over; an unbroken fade snaps to the target.
        if(s.breakFade){
            audioS.volume = currentVolume;
            s.breakFade = false;
        }else{
            audioS.volume = volume;
            s.isFading = false;
        }
        if (stopAfter)
        {
            // An interrupted fade leaves the sound to the fade that replaced it.
            if(interrupted){
                yield break;
            }
            // Restores the volume from before the fade, so the next play of this sound starts at
            // that level.
            audioS.volume = audioSOriginalVol;
            if(s.source.isPlaying){
                s.source.Stop();
            }
        }
    }
}
