using UnityEngine;

public class BossMovePlatform : MonoBehaviour
{
    public Vector2 direction;
    private Rigidbody2D rb;
    public GameObject stopHere;
    public float speed = 1;
    public bool wait;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        if(!wait){
            // Moves in physics steps. Direction (1, 0) at speed 2 with a 0.02 s step moves 0.04
            // units per step.
            rb.MovePosition(rb.position + direction * speed * Time.fixedDeltaTime);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Stops only on the stopHere object. Nothing in this class sets wait back to false.
        if(collision.gameObject == stopHere){
            wait = true;
        }
    }
}
