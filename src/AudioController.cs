using UnityEngine;

public class AudioController : MonoBehaviour
{

    AudioManager manager;
    // Start is called before the first frame update
    void Start()
    {
        manager = GetComponent<AudioManager>();
    }

    // Update is called once per frame
    void Update()
    {
        // q fades Main_e1 to silence and a brings it back to full, each over 1.5 s.
        if(Input.GetKeyDown("q")){
            manager.FadeToVolume("Main_e1", 0, 1.5f);
        }
        if(Input.GetKeyDown("a")){
            manager.FadeToVolume("Main_e1", 1, 1.5f);
        }
    }
}
