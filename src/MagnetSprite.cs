/*
 * Swaps this object's sprite to its on or off sprite, as the flag says.
 */
using UnityEngine;

public class MagnetSprite : MonoBehaviour
{
    [SerializeField] Sprite onSprite;
    [SerializeField] Sprite offSprite;



    public void ChangeSprite(bool b)
    {
        GetComponent<SpriteRenderer>().sprite = b ? onSprite : offSprite;
    }

}
