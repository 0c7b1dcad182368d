/*
 * When the end scene loads, stops the overall timer, uploads the run time if one was recorded, and
 * shows the resulting leaderboard place. It waits on HighScores by polling its status fields every
 * frame: uploadAndGetPositionResult for the upload and userNameChanged for the optional email.
 * Top-three players are asked for an email, which is sent by adding their entry again under the
 * same name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class SendHighscore : MonoBehaviour
{
    Timer timer;
    HighScores highscoreScript;

    public GameObject timeField;
    public Text timerText;
    public Text placementText;

    public GameObject emailPromptField;

    string seconds = string.Empty;
    string minutes = string.Empty;
    string hours = string.Empty;
    // Start is called before the first frame update
    void Start()
    {
        timer = CarryoverInfo.Instance.timerRef;
        highscoreScript = CarryoverInfo.Instance.highscoreRef;

        CarryoverInfo.Instance.SaveEverything();

        // An upload happens only while the overall timer is running, so entering this scene with
        // the timer stopped shows nothing.
        if (timer.initiated)
        {
            CarryoverInfo.Instance.startTimer = false;
            timer.initiated  = false;
            // A run time of zero is never uploaded.
            if (CarryoverInfo.Instance.totalSeconds>0)
            {
                highscoreScript.UploadAndPosition(CarryoverInfo.Instance.playerName, CarryoverInfo.Instance.totalSeconds);
                StartCoroutine(CheckForHighScorePosition());
            }
        }
        CarryoverInfo.Instance.levelTextRef.theText.text = string.Empty;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// For example, 3725 seconds at position 2 shows 01:02:05 and "You're currently the 2nd
    /// fastest."
    /// </summary>
    public void DisplayHighscore(float usedTimerSeconds, int position)
    {
        hours = Mathf.Floor((usedTimerSeconds % 216000) / 3600).ToString("00");
        minutes = Mathf.Floor((usedTimerSeconds % 3600) / 60).ToString("00");
        seconds = Mathf.Floor(usedTimerSeconds % 60).ToString("00");
        timerText.text = hours + ":" + minutes + ":" + seconds;
        if (position == 1)
        {
            placementText.text = "You're currently the fastest!!!";
        }
        else
        {
            placementText.text = "You're currently the " + position + ToOrdinal(position) + " fastest.";
        }
    }

    IEnumerator CheckForHighScorePosition()
    {
        //To prevent it being reset by the first function when entering the scene
        while (highscoreScript.uploadAndGetPositionResult == -1)
        {
            yield return null;
        }

        // A value of -2 means a request failed, so no place is shown.
        if (highscoreScript.uploadAndGetPositionResult > 0)
        {
            timeField.SetActive(true);
            DisplayHighscore(CarryoverInfo.Instance.totalSeconds, highscoreScript.uploadAndGetPositionResult);
        }

        //Show prompt if he got top 3
        if (highscoreScript.uploadAndGetPositionResult> 0 && highscoreScript.uploadAndGetPositionResult < 4)
        {
            emailPromptField.SetActive(true);
        }
    }

    public void SubmitEmailForFirst()
    {
        string email = emailPromptField.transform.Find("MailInputField").GetComponent<InputField>().text;
        // With the same old and new name, the entry is deleted and added again with the email.
        // ChangeScoreUsername sets userNameChanged to 0 before RemoveEmailPrompt starts polling.
        highscoreScript.ChangeScoreUsername(CarryoverInfo.Instance.playerName, CarryoverInfo.Instance.playerName, email);
        StartCoroutine(RemoveEmailPrompt());
    }
    IEnumerator RemoveEmailPrompt()
    {
        //To show error if it's showing
        while(highscoreScript.userNameChanged == 0)
        {
            //Wait until done
            yield return null;
        }

        // On failure the prompt stays open with an error text so the player can submit again.
        if(highscoreScript.userNameChanged == -1)
        {
            Debug.Log("Error submitting mail!!");
            emailPromptField.transform.Find("Text").GetComponent<Text>().text = "It seems an error occured while submitting your email, wait a few seconds and try again. \n\n Otherwise contact a dev on our Discord.";
        }
        if (highscoreScript.userNameChanged == 1)
        {
            Debug.Log("upload successful, disable prompt please.");

            emailPromptField.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the suffix for a number: 1 gives st, 22 gives nd, 13 gives th, and 111 and 113 give
    /// th.
    /// </summary>
    private string ToOrdinal(int value)
    {        
        string result = "th";
        int rest = value % 100;
        if (rest < 11 || rest > 13)
        {
            switch (rest % 10)
            {
                case 1:
                    result = "st";
                    break;

                case 2:
                    result = "nd";
                    break;

                case 3:
                    result = "rd";
                    break;
            }
        }
        return result;
    }
}
