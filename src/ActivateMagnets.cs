/*
 * Drives a floor button or toggle switch that flips a set of magnets when the player or a lethal
 * object touches it, and shows its state with one of three sprites. Trigger entry and exit go
 * through ActivateButton to either ActivateObjects or ReverseObjects. Both call Activate on every
 * listed magnet; they differ only in the guard they check and the isBlack value they leave. isDown
 * and isBlack are the shared state that Update reads to pick the sprite.
 */
using UnityEngine;

public class ActivateMagnets : MonoBehaviour
{
    public Sprite[] sprites;
    private SpriteRenderer render;
    public GameObject[] MagnetsToTurnOff;
    public GameObject[] MagnetsToTurnOn;
    public bool needsToBeHeld;
    public bool isDown;
    public bool hasBeenActivated;
    public bool isSwitch;
    private bool cooldown;
    /// <summary>
    /// Starts true, so a switch's first press goes to ReverseObjects.
    /// </summary>
    public bool isBlack = true;
    // Start is called before the first frame update
    void Start()
    {
        render = gameObject.GetComponent<SpriteRenderer>();
        // Presses the button once at load, before any trigger, and leaves it shown as down.
        if (hasBeenActivated)
        {
            ActivateButton();
            isDown = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Needs at least three sprites: index 1 when down, 0 when up and not black, 2 when up and
        // black.
        if(isDown)
        {
            render.sprite = sprites[1];
        }
        else if(!isDown && !isBlack)
        {
            render.sprite = sprites[0];
        }
        else if(!isDown && isBlack)
        {
            render.sprite = sprites[2];
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "Lethal")
        {
            this.ActivateButton();
            Debug.Log("button press");
            if (!isSwitch)
            {
                isDown = true;
            }
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player" || collision.gameObject.tag == "Lethal")
        {
            // A held button fires the magnets again on release, as long as isBlack is still true.
            if (needsToBeHeld)
            {
                ReverseObjects();
            }
            if (isSwitch)
            {
                // Each listed object must carry a Magnet component.
                isDown = !isDown;
            }
        }
    }

    public void ActivateButton()
    {
        // Switch trace from the defaults: the first touch runs ReverseObjects (isDown true,
        // isBlack false) and the release toggles isDown to false, showing sprite 0. The next touch
        // runs ActivateObjects (isBlack true) and its release shows sprite 2.
        if (isSwitch)
        {
            if (!isBlack)
            {
                ActivateObjects();
            }
            else
            {
                ReverseObjects();
            }
        }
        else
        {
            ActivateObjects();
        }
    }

    public void ActivateObjects()
    {
        // Does nothing while isDown is true, so a press that is still down cannot fire twice.
        if (!isDown)
        {
            isDown = true;
            isBlack = true;
            foreach (GameObject obj in MagnetsToTurnOff)
            {
                obj.GetComponent<Magnet>().Activate();
            }
            foreach (GameObject obj in MagnetsToTurnOn)
            {
                obj.GetComponent<Magnet>().Activate();
            }
        }
    }

    public void ReverseObjects()
    {
        if (isBlack)
        {
            isDown = true;
            isBlack = false;
            foreach (GameObject obj in MagnetsToTurnOff)
            {
                obj.GetComponent<Magnet>().Activate();
            }
            foreach (GameObject obj in MagnetsToTurnOn)
            {
                obj.GetComponent<Magnet>().Activate();
            }
        }
    }

}
