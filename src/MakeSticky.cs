using UnityEngine;

public class MakeSticky : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            // Parenting carries the player with the platform. Passing true keeps the world
            // position so the player does not jump.
            collision.transform.SetParent(this.transform, true);
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        // A platform the player has moved onto already holds it; only this one lets go.
        if (collision.gameObject.tag == "Player" && collision.transform.parent == this.transform)
        {
            // Unparents to the scene root.
            collision.transform.SetParent(null, true);
        }
    }
}
