/*
 * Plays audio two ways: a public method starts every child AudioSource not set to play on awake,
 * and the first Player-tagged 2D trigger contact plays a sound through the shared audio manager.
 */
using UnityEngine;

public class AnimationEventAudioTrigger : MonoBehaviour
{
    private bool doOnce;

    public void TriggerAudio(string soundName)
    {
        AudioSource[] children = GetComponentsInChildren<AudioSource>();

        foreach (AudioSource child in children)
        {
            if(child.playOnAwake == false)
            {
                child.Play();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && doOnce == false)
        {
            // Later Player contacts on this instance play nothing.
            doOnce = true;
            CarryoverInfo.Instance.audioManager.Play("PowerupBreak");
        }
    }
}
