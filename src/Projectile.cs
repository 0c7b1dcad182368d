/*
 * Each frame, casts a short ray along direction against the solid layers. On a hit, it places a
 * crystal cluster at the hit point, turned to face away from the surface, and removes itself.
 * Without a hit, it is removed after one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public LayerMask solidLayer;
    public GameObject crystalCluster;
    public Vector2 direction;


    private void Start()
    {
        StartCoroutine(SelfDestruct(1f));
    }
    void Update()
    {
        // The radius is half the object's world height, and the ray reaches 10% beyond it.
        float radius = transform.lossyScale.y/2;
        Debug.DrawRay(transform.position, direction * radius * 1.1f, Color.blue);
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction, radius * 1.1f, solidLayer);

        if (hit)
        {
            // This is the normal's angle measured from straight up. For a wall normal of (1,0) it
            // is 90°, and a z rotation of -90 turns the cluster's up axis onto that normal.
            float angle = Mathf.Atan2(hit.normal.x, hit.normal.y) * Mathf.Rad2Deg;
            Instantiate(crystalCluster, hit.point, Quaternion.Euler(new Vector3(0, 0, -angle)));
            Destroy(this.gameObject);
        }
    }

    IEnumerator SelfDestruct(float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(this.gameObject);
    }
}
