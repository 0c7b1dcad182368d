/*
 * Fills each text field with a best time. The text at index i shows level i+1, so entry 0 is
 * skipped and the list needs one more entry than there are fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayIndiTimers : MonoBehaviour
{
    public Text[] textFields;
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < textFields.Length; i++)
        {
            // Times of 3601 seconds or more show "Too slow".
            if (CarryoverInfo.Instance.levelDataList[i+1].bestTime < 3601)
            {
                float bestTime = CarryoverInfo.Instance.levelDataList[i + 1].bestTime;
                string minutes = Mathf.Floor(bestTime % 3600 / 60).ToString("00");
                // For example, 125.37 seconds gives minutes 02 and seconds floor(53.7)/10 = 5.3,
                // which shows "Best: 02:05.3".
                string seconds = (Mathf.Floor(bestTime % 60 * 10) / 10).ToString("00.0");
                textFields[i].text = "Best: " + minutes + ":" + seconds;
            }
            else
            {
                textFields[i].text = "Too slow";
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
