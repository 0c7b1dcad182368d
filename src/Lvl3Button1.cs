/*
 * Shows a pressed or raised button sprite. Once a player enters its trigger, or if it starts
 * already activated, it sets moveNow on the linked platform's LerpPlatformLvl3 component.
 */
using UnityEngine;

public class Lvl3Button1 : MonoBehaviour
{
    public Sprite[] sprites;
    private SpriteRenderer render;

    public GameObject platformToMove;

    public bool isDown;
    public bool hasBeenActivated;

    private void Start()
    {
        render = gameObject.GetComponent<SpriteRenderer>();
        if(hasBeenActivated==true)
        {
            isDown=true;
            ActivateButton();
        }
    }

    private void Update() 
    {
        if(isDown)
        {
            // sprites needs at least two entries, with index 1 for pressed and 0 for raised.
            render.sprite = sprites[1];
        }
        else
        if(!isDown)
        {
            render.sprite = sprites[0];
        }
    }

        private void OnTriggerEnter2D(Collider2D collision) 
    {
        if(collision.gameObject.tag =="Player")
        {
            Debug.Log("Activated");
            isDown=true;
            ActivateButton();
        }
    }

    public void ActivateButton()
    {
        Debug.Log("Button activated");
        // Nothing in this class sets isDown back to false.
        platformToMove.GetComponent<LerpPlatformLvl3>().moveNow=true;
    }
}
