/*
 * Hides and locks the system cursor, then each frame turns mouse movement into an offset kept
 * between 1 and 5 units from the ralph object, and places this object there at z offset -3.
 */
using UnityEngine;

public class MouseCursor : MonoBehaviour
{

    public Vector2 mousePos;
    public float distanceFromCenter;

    public GameObject ralph;
    private Vector3 centerPoint;

    void Start()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        transform.position = centerPoint = ralph.transform.position;
        mousePos = Vector2.zero;
    }

    void Update()
    {
        centerPoint = ralph.transform.position;

        Vector2 mouseMove = new Vector2(Input.GetAxis("Mouse X") / 3, Input.GetAxis("Mouse Y") / 3);
        mousePos += mouseMove;
        // Measured before clamping, so it can exceed 5 or drop below 1.
        distanceFromCenter = mousePos.magnitude;

        mousePos = ClampMagnitude(mousePos, 5, 1);

        transform.position = centerPoint + new Vector3(mousePos.x, mousePos.y, -3);
    }

    /// <summary>
    /// For example, (6,8) with max 5 returns (3,4); a zero vector stays zero, since its normalized
    /// form is zero.
    /// </summary>
    public static Vector3 ClampMagnitude(Vector3 v, float max, float min)
    {
        float sm = v.sqrMagnitude;
        if (sm > max * max) return v.normalized * max;
        else if (sm < min * min) return v.normalized * min;
        return v;
    }
}
