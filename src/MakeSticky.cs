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
        if (collision.gameObject.tag == "Player")
        {
            // Unparents to the scene root, dropping any earlier parent.
            collision.transform.SetParent(null, true);
        }
    }
}
