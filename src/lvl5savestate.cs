using UnityEngine;

public class lvl5savestate : MonoBehaviour
{
    public GameObject leButton;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Saves the level state only if the linked Lvl2Button1 is already pressed when the player
        // enters.
        if (collision.gameObject.tag == "Player" && leButton.GetComponent<Lvl2Button1>().isDown)
        {
            CarryoverInfo.Instance.lvl5State = true;
        }
    }
}
