using UnityEngine;
using UnityEngine.UI;

public class CheckSecretFound : MonoBehaviour
{
    public Image skiltet;
    // Start is called before the first frame update
    void Start()
    {
        // Checks once, one second after Start.
        Invoke("DisplaySecretSign", 1f);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void DisplaySecretSign()
    {
        // currentLevel must be a valid index into levelDataList.
        if (CarryoverInfo.Instance.levelDataList[CarryoverInfo.Instance.currentLevel].foundSecret == true)
        {
            skiltet.enabled = true;
        }
    }
}
