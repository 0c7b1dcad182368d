using UnityEngine;

public class WindBlower : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnParticleCollision(GameObject other)
    {
        if(other.gameObject.tag == "Player")
        {
            // The push points away from the emitter. It is normalized, so every particle hit gives
            // a force of 5 whatever the distance. The player needs a Rigidbody2D.
            Vector3 dir = other.transform.position - this.transform.position;
            dir = dir.normalized;
            other.GetComponent<Rigidbody2D>().AddForce(dir * 5);
        }
    }
}
