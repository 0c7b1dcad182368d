/*
 * On enable, has the HighScores component on the Script object fetch both the top list and this
 * player's own entry.
 */
using UnityEngine;

public class DownloadAndDisplay : MonoBehaviour
{
    void Awake()
    {

    }
    private void Update()
    {
        
    }
    private void OnEnable()
    {
        GameObject.Find("Script").GetComponent<HighScores>().DownloadNewHighscores();
        GameObject.Find("Script").GetComponent<HighScores>().DownloadSpecificHighscore(CarryoverInfo.Instance.playerName);
    }
}
