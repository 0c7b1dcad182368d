/*
 * DestroyThis stops the linked platform from waiting, if one is assigned, then removes its own
 * object.
 */
using UnityEngine;

public class DestroyMe : MonoBehaviour
{
    public GameObject platformToFall;


    void Start()
    {
        
    }


    void Update()
    {
        
    }

    public void DestroyThis()
    {
        if (platformToFall != null)
        {
            platformToFall.GetComponent<MovePlatform>().wait = false;
        }
        Destroy(this.gameObject);
    }
}
