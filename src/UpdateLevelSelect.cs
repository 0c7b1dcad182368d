/*
 * Builds the level select screen from the LevelPanel children, treating child i-1 as level i. It
 * hides levels not yet reached, and for visible ones shows the mineral icon and the best time.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateLevelSelect : MonoBehaviour
{

    public bool UnlockAllLevels;
    public GameObject infoBTN;

    void Start()
    {
        //Find all the scene loaders
        Transform levelPanel = GameObject.Find("MainMenuCanvas/MainMenuPanel/LevelPanel").transform;

        int maxLevel = CarryoverInfo.Instance.maxLevel;

        // A maxLevel of 0 falls back to allowing every child.
        if (maxLevel == 0)
        {
            maxLevel = levelPanel.childCount;
        }
        
        for (int i = 1; i <= levelPanel.childCount; i++)
        {
            Transform levelPanelChild = levelPanel.GetChild(i - 1);

            // With UnlockAllLevels set, children keep their authored active state and all get
            // their stats filled in.
            if (!UnlockAllLevels)
            {
                if (CarryoverInfo.Instance.saveData.furthestLevel >= i && i <= maxLevel)
                {
                    levelPanelChild.gameObject.SetActive(true);
                }
                else
                {
                    levelPanelChild.gameObject.SetActive(false);
                    continue;
                }
            }

            //If found secret mineral, show found mineral
            if (CarryoverInfo.Instance.levelDataList[i].foundSecret)
            {
                levelPanelChild.Find("CM").GetComponent<Image>().enabled = true;
            }

            //If it was played, set the best time, else show too slow
            float time = CarryoverInfo.Instance.levelDataList[i].bestTime;
            // Times of 3601 or more, the value new saves start with, show Too slow; e.g. 125.37
            // seconds shows as Best: 02:05.3, with seconds truncated to tenths.
            if (time < 3601)
            {
                string minutes = Mathf.Floor((time % 3600) / 60).ToString("00");
                string seconds = (Mathf.Floor(time % 60 * 10) / 10).ToString("00.0");

                levelPanelChild.Find("BT").GetComponent<Text>().text = "Best: " + minutes + ":" + seconds;
            }
            else
            {
                levelPanelChild.Find("BT").GetComponent<Text>().text = "Too slow";
            }

            // Only reached for panels that pass the lock check; shows the info button once
            // furthestLevel reaches maxLevel.
            if (CarryoverInfo.Instance.furthestLevel >= maxLevel)
            {
                infoBTN.SetActive(true);
            } 
        }
    }

    void Update()
    {
    }
}
