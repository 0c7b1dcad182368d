using UnityEngine;

/// <summary>
/// Button that the player presses by touch; it starts its platform's SimpleLerp.
/// </summary>
public class SimpleLerpButton : MonoBehaviour
{
    public GameObject platformToMove;

    public bool isDown;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            isDown = true;
            // platformToMove must carry a SimpleLerp component.
            platformToMove.GetComponent<SimpleLerp>().moveNow = true;
        }
    }
}
