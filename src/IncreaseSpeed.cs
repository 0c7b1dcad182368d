using UnityEngine;

public class IncreaseSpeed : MonoBehaviour
{
    public float increaseTo;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Speed is set from both the collision and the trigger callback, so this works whether the
    /// collider is a trigger or not.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        // Any object tagged Machine must carry a MovePlatform, or GetComponent returns null here.
        if (collision.gameObject.tag == ("Machine"))
        {
            collision.gameObject.GetComponent<MovePlatform>().speed = increaseTo;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == ("Machine"))
        {
            collision.gameObject.GetComponent<MovePlatform>().speed = increaseTo;
        }
    }
}
