using UnityEngine;

public class openURL : MonoBehaviour
{
   

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    /// <summary>
    /// Opens whatever address is passed, usually set from a UI button's event.
    /// </summary>
    public void OpenLink(string URL)
    {
        Application.OpenURL(URL);
    }
}
