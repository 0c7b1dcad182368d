/*
 * Removes its game object one second after it starts.
 */
using UnityEngine;

public class DestroyCloud : MonoBehaviour
{
    void Start()
    {
        Destroy(this.gameObject, 1f);
    }

    void Update()
    {
        
    }
}
