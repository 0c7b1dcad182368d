using UnityEngine;

public class LerpPlatformLvl3 : MonoBehaviour
{
    public bool moveNow;
    Vector2 endPos;

    // Start is called before the first frame update
    void Start()
    {
        endPos = new Vector2(transform.position.x - 2.5f, transform.position.y);
    }

    // Update is called once per frame
    void Update()
    {
        if (moveNow)
        {
            // Moves 5*deltaTime of the remaining gap per frame (about 8% at 60 fps), so it eases
            // in and only approaches endPos.
            transform.position = Vector2.Lerp(transform.position, endPos, 5 * Time.deltaTime);
        }
    }
}
