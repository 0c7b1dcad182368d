using UnityEngine;

/// <summary>
/// Floor button that the player presses by touch; it starts its platform's LerpPlatformLvl2.
/// </summary>
public class Lvl2Button1 : MonoBehaviour
{
    public GameObject platformToMove;

    public bool isDown;

    // A level state saved by lvl5savestate brings the button back pressed after a reload.
    private void Start()
    {
        if (CarryoverInfo.Instance.lvl5State)
        {
            Press();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            Press();
        }
    }

    void Press()
    {
        isDown = true;
        // platformToMove must carry a LerpPlatformLvl2 component.
        platformToMove.GetComponent<LerpPlatformLvl2>().moveNow = true;
    }
}
