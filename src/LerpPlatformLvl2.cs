using UnityEngine;

public class LerpPlatformLvl2 : MonoBehaviour
{
    public bool moveNow;
    Vector2 endPos;
    // Start is called before the first frame update
    void Start()
    {
        // The target is 2.5 units to the right of the start position.
        endPos = new Vector2(transform.position.x + 2.5f, transform.position.y);
    }

    // Update is called once per frame
    void Update()
    {
        if (moveNow)
        {
            // Each frame covers a deltaTime fraction of the remaining distance, so the platform
            // slows near the target and approaches it without exactly reaching it.
            transform.position = Vector2.Lerp(transform.position, endPos, 1 * Time.deltaTime);
        }
    }
}
