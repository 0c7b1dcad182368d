/*
 * Keeps the overall run clock, shown as hh:mm:ss, which counts only while initiated is set and
 * pause is not.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public Text text;
    float theTime;
    public bool pause;
    public bool initiated;
    public float speed = 1.0f;
    public string timeString = string.Empty;

    string seconds = string.Empty;
    string minutes = string.Empty;
    string hours = string.Empty;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (initiated && !pause)
        {
            theTime += Time.deltaTime * speed;
            hours = Mathf.Floor((theTime % 216000) / 3600).ToString("00");
            minutes = Mathf.Floor((theTime % 3600) / 60).ToString("00");
            seconds = Mathf.Floor(theTime % 60).ToString("00");
            text.text = hours + ":" + minutes + ":" + seconds;

            timeString = text.text;
        }
    }

    /// <summary>
    /// Clears the time but leaves initiated and pause unchanged, so a running clock continues from
    /// 0.
    /// </summary>
    public void ResetTimer()
    {
        text.text = "-";
        theTime = 0;
    }
}
