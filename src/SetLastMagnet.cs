using UnityEngine;

public class SetLastMagnet : MonoBehaviour
{
    [SerializeField] GameObject magnetToSet;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            // Presets which magnet the next switch-on toggles. RalphLightning must sit on the
            // player's collider object.
            collision.GetComponent<RalphLightning>().lastMagnet = magnetToSet;
        }
    }
}
