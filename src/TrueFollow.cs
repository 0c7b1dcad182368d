using UnityEngine;

/// <summary>
/// Keeps this object on the target's position every frame (the push particles stay on Ralph).
/// </summary>
public class TrueFollow : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target)
        {
            transform.position = target.position;
        }
    }
}
