/*
 * Any object with a MovePlatform that enters this trigger gets its speed set to changeSpeedToThis,
 * and keeps that speed after leaving.
 */
using UnityEngine;

public class PlatformChangeSpeed : MonoBehaviour
{
    public float changeSpeedToThis;

    void Start()
    {
    }

    void Update()
    {
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<MovePlatform>() != null)
        {
            collision.gameObject.GetComponent<MovePlatform>().speed = changeSpeedToThis;
        }
    }
}
