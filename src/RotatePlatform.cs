/*
 * Spins a 3D rigidbody about z with MoveRotation at rotationAngle × speed degrees per second. For
 * example, 360 and 0.5 give 180° per second.
 */
using UnityEngine;

public class RotatePlatform : MonoBehaviour
{
    Rigidbody m_Rigidbody;
    Vector3 m_EulerAngleVelocity;
    public float speed;
    public int rotationAngle = 360;
    // Start is called before the first frame update
    void Start()
    {
        m_EulerAngleVelocity = new Vector3(0, 0, rotationAngle);
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so each step turns by a constant
        // amount.
        Quaternion deltaRotation = Quaternion.Euler(m_EulerAngleVelocity * Time.deltaTime *speed);
        m_Rigidbody.MoveRotation(m_Rigidbody.rotation * deltaRotation);
    }
}
