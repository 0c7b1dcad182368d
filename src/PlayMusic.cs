using UnityEngine;

public class PlayMusic : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        AudioManager manager = GetComponent<AudioManager>();
        manager.Play("Main");
        // Starts Main_e1 to Main_e5 on the same frame as Main.
        for(int i = 1; i <= 5; i++){
            manager.Play("Main_e" + i);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
