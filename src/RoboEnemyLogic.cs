/*
 * A ground enemy that patrols left and right. While a box cast along gravityDirection finds
 * ground, FixedUpdate sets its horizontal velocity to direction × speed. A short ray in the facing
 * direction flips direction and mirrors the sprite when it hits a wall. Start picks the starting
 * side from startLeft.
 */
using UnityEngine;

public class RoboEnemyLogic : MonoBehaviour
{
    public LayerMask solidLayer;

    Rigidbody2D rigid;

    [SerializeField]
    private float speed;
    private float maxSpeed;

    [SerializeField]
    private bool startLeft;

    Vector2 direction;

    BoxCollider2D boxColl;
    float ObjDistanceToSide;
    public Vector2 gravityDirection=new Vector2(0,-1);
    float boxObjDistanceToGround;
    // Start is called before the first frame update
    void Start()
    {
        boxColl = GetComponent<BoxCollider2D>();
        // The wall ray length is 0.65 of the world x scale; a scale of 2 gives 1.3 units.
        ObjDistanceToSide = transform.lossyScale.x * 0.65f;
        boxObjDistanceToGround = (boxColl.bounds.size.y)/2;
        rigid = GetComponent<Rigidbody2D>();

        if(startLeft)
        {
            // A negative x scale mirrors the sprite to face left.
            transform.localScale = new Vector3(-1,1,1);
            direction = Vector2.left;
            AddForce(Vector2.left);
        }
        else
        {
            transform.localScale = new Vector3(1, 1, 1);
            direction = Vector2.right;
        }
    }

    void FixedUpdate()
    {
        // Casts the collider's full box along gravityDirection for 1.15 half-heights. In the air,
        // the velocity is left as it was.
        RaycastHit2D isHitGround = Physics2D.BoxCast(boxColl.bounds.center, new Vector2(boxColl.bounds.size.x, boxColl.bounds.size.y), 0f, gravityDirection, (boxObjDistanceToGround)* 1.15f, solidLayer);

        if (isHitGround)
            {
            SetVelocity();
            }

        // The wall check runs every physics step, whether grounded or not.
        if (direction == Vector2.left)
        {
            if (Physics2D.Raycast(transform.position, Vector2.left, ObjDistanceToSide, solidLayer))
            {
                direction = Vector2.right;
                transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else if (direction == Vector2.right)
        {
            if (Physics2D.Raycast(transform.position, Vector2.right, ObjDistanceToSide, solidLayer))
            {
                direction = Vector2.left;
                transform.localScale = new Vector3(-1, 1, 1);
            }
        }
    }
    void Update()
    {

    }
    private void AddForce(Vector2 direction)
    {
        if (rigid.velocity.x <= maxSpeed)
        {
            rigid.AddForce(direction * speed, ForceMode2D.Force);
        }
    }

    /// <summary>
    /// Keeping the current y velocity leaves gravity and falling untouched.
    /// </summary>
    private void SetVelocity()
    {
        float x = direction.x * speed;
        float y = rigid.velocity.y;
        rigid.velocity = new Vector2(x, y);
    }
}
