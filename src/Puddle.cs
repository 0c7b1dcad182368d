using UnityEngine;

public class Puddle : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // No cooldown, so every player entry splashes and plays the sound again.
        if (collision.tag == "Player")
        {
            GetComponent<Animator>().SetTrigger("Splash");

            CarryoverInfo.Instance.audioManager.Play("PuddleSplash", UnityEngine.Random.Range(0.8f, 1.2f));
        }
    }
}
