/*
 * Launches a lightning bolt prefab as a physics projectile, and can lay out a zigzag line on its
 * LineRenderer.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Lightning : MonoBehaviour
{
    float size;
    [SerializeField]
    float lightningSpeed;
    [SerializeField]
    GameObject lightningBolt;
    LineRenderer line;
    void Start()
    {
        line = GetComponent<LineRenderer>();    
    }

    void Update()
    {
    }

    public void Fire(Vector2 direction)
    {
        GameObject lightning = Instantiate(lightningBolt, this.transform.position, Quaternion.identity);
        Rigidbody2D lightningRB = lightning.GetComponent<Rigidbody2D>();
        // The direction is normalised, so only lightningSpeed sets the size of the impulse, and a
        // zero direction gives no push. The prefab needs a Rigidbody2D.
        lightningRB.AddForce(direction.normalized * lightningSpeed, ForceMode2D.Impulse);
    }

    void DrawLightning(Vector2 from, Vector2 to)
    {
        // The line has eight points. The ends are from and to. The six inner points step i/8 of
        // the distance along the unit direction from this object's position, and each is pushed
        // sideways by 0.2 times sin(i·50/8) to make the zigzag.
        Vector3[] path = new Vector3[8];

        line.positionCount = 8;
        path[0] = from;
        Vector2 direction = to - from;
        float directionMagnitude = direction.magnitude;
        Vector3 unitDirection = direction.normalized;
        Vector3 perpendicular = Vector3.Cross(from - to, Vector3.forward);
        perpendicular.Normalize();
        
        for (int i = 1; i < line.positionCount - 1; i++)
        {
            path[i] = transform.position + unitDirection * ((float)i / line.positionCount * directionMagnitude) + perpendicular*Mathf.Sin(((float)i / line.positionCount) * 50)*0.2f;
        }

        path[line.positionCount - 1] = to;
        line.SetPositions(path);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.transform.CompareTag("Lethal"))
        {
        }
    }

}
