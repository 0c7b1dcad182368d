/*
 * Any collision destroys the bolt. Before that, a Magnet-tagged object has its Magnet activated,
 * and particles are spawned and played where the bolt was.
 */
using UnityEngine;

public class LightningBolt : MonoBehaviour
{
    [SerializeField] GameObject particles;

    private void OnCollisionEnter2D(Collision2D collisionInfo)
    {
        if (collisionInfo.transform.CompareTag("Magnet"))
        {
            collisionInfo.transform.GetComponent<Magnet>().Activate();
            GameObject particlesInst = Instantiate(this.particles, this.transform.position, Quaternion.identity);
            particlesInst.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            
        }
        Debug.Log(collisionInfo.transform.name);
        Destroy(this.gameObject);
    }
}
