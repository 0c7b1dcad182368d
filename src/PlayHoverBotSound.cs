/*
 * Plays the HoverBot sound once, on the first frame the linked button reports isDown, because
 * wasClicked is never reset.
 */
using UnityEngine;

public class PlayHoverBotSound : MonoBehaviour
{
    public SimpleLerpButton button;
    bool wasClicked;
    void Start()
    {
        
    }
    void Update()
    {
        if(button.isDown && !wasClicked){
            CarryoverInfo.Instance.audioManager.Play("HoverBot");
            wasClicked = true;
        }
    }
}
