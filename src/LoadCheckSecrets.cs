using UnityEngine;
using UnityEngine.UI;

public class LoadCheckSecrets : MonoBehaviour
{
    public Image[] checkmarks;

    // Start is called before the first frame update
    void Start()
    {
        // Checkmark i shows level entry i+1, so levelDataList needs one more entry than
        // checkmarks. Checkmarks are only enabled here, never hidden.
        for (int i = 0; i < checkmarks.Length; i++)
        {
            if (CarryoverInfo.Instance.levelDataList[i + 1].foundSecret)
            {
                checkmarks[i].enabled = true;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
