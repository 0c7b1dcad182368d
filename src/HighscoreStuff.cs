/*
 * Runs an online leaderboard: it uploads run times, fetches the top entries and one player's
 * entry, and renames an entry by deleting it and adding it again. Each public method only starts a
 * coroutine, which sends one or two web requests and then either fills UI rows or writes a status
 * field. Entries are keyed by name, an underscore and the local unique ID. Times are stored as
 * 100000 minus seconds, so the reading side subtracts again. Callers learn the outcome by polling
 * userNameChanged and uploadAndGetPositionResult. Start must build the row objects before a
 * full-list download fills them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class HighScores : MonoBehaviour
{
    private const string privateCode = "YOUR_DREAMLO_PRIVATE_CODE";
    private const string publicCode = "YOUR_DREAMLO_PUBLIC_CODE";
    private const string webURL = "http://dreamlo.com/lb/";

    /// <summary>
    /// This is the number of rows built in Start and asked for from the server, and it is also the
    /// length of highscoreEntries.
    /// </summary>
    [SerializeField] private int numOfScoresToShow;
    /// <summary>
    /// Each element is the parent for one column, and the rows are split across them in Start.
    /// </summary>
    [SerializeField] private Transform[] scorePanel;
    [SerializeField] private GameObject highscoreTextField;

    /// <summary>
    /// Holds 0 while a rename runs, 1 after a successful upload and -1 after any failure. It is set
    /// by ChangeOnlineScoresToNewName and UploadNewHighscore, and callers poll it.
    /// </summary>
    public int userNameChanged;

    /// <summary>
    /// Holds -1 while pending, -2 after a failed request, and otherwise the uploaded entry's
    /// 1-based position.
    /// </summary>
    public int uploadAndGetPositionResult = -1;

    /// <summary>
    /// Row objects indexed by rank from 0. Start fills them, and every full-list download reuses
    /// them.
    /// </summary>
    private Transform[] highscoreEntries;

    private void Start()
    {
        highscoreEntries = new Transform[numOfScoresToShow];

        int columns = scorePanel.Length;
        for (int x = 0; x < columns; x++)
        {
            // This is integer division: 10 scores over 3 columns gives 3 per column, so columns 0
            // and 1 hold rows 0–2 and 3–5 and the last column holds rows 6–9.
            int scoresPerColumn = numOfScoresToShow / columns;

            int startPos = (scoresPerColumn * x);
            // The last column also takes the scores left over from the division.
            int endPos = x == columns - 1 ? numOfScoresToShow : (scoresPerColumn * (x + 1));
            for (int i = startPos; i < endPos; i++)
            {
                GameObject entry = Instantiate(highscoreTextField, scorePanel[x]);
                highscoreEntries[i] = entry.transform;
                // The first three rows get their own text colours; later rows keep the prefab's
                // colour.
                if (i == 0)
                {
                    foreach (Text text in highscoreEntries[i].GetComponentsInChildren<Text>())
                    {
                        text.color = new Color32(249, 166, 0, 255);
                    }
                }
                else if(i==1)
                {
                    foreach (Text text in highscoreEntries[i].GetComponentsInChildren<Text>())
                    {
                        text.color = new Color32(192, 192, 192, 255);
                    }
                }
                else if (i == 2)
                {
                    foreach (Text text in highscoreEntries[i].GetComponentsInChildren<Text>())
                    {
                        text.color = new Color32(177, 86, 15, 255);
                    }
                }
            }
        }
    }

    public void AddNewHighscore(string username, int seconds)
    {
        // Without an email, the upload sends an empty text field.
        StartCoroutine(UploadNewHighscore(username, seconds, string.Empty));
    }
    public void AddNewHighscore(string username, int seconds, string email)
    {
        StartCoroutine(UploadNewHighscore(username, seconds, email));
    }

    public void DownloadNewHighscores()
    {
        StartCoroutine(DownloadHighscoresFromDatabase());
    }

    public void DownloadSpecificHighscore(string name)
    {
        StartCoroutine(DownloadSpecificHighscoreFromDatabase(name));
    }

    public void ChangeScoreUsername(string previousName, string newName)
    {
        StartCoroutine(ChangeOnlineScoresToNewName(previousName, newName, string.Empty));
    }
    public void ChangeScoreUsername(string previousName, string newName, string email)
    {
        StartCoroutine(ChangeOnlineScoresToNewName(previousName, newName, email));
    }

    public void ChangeScoreUsernameButton(InputField inputField)
    {
        // A name that has not changed does nothing. previousName is passed in before playerName is
        // overwritten, so the rename still finds the old entry.
        if (CarryoverInfo.Instance.playerName != inputField.text)
        {
            ChangeScoreUsername(CarryoverInfo.Instance.playerName, inputField.text);

            CarryoverInfo.Instance.playerName = inputField.text;
            CarryoverInfo.Instance.SaveEverything();
        }
    }

    IEnumerator ChangeOnlineScoresToNewName(string previousName, string newName, string email)
    {
        // This is reset first so pollers wait. The final 1 comes from the UploadNewHighscore
        // started at the end; any failure here sets -1.
        userNameChanged = 0;

        bool newEmail = false;
        if (email!= string.Empty)
        {
            newEmail = true;
        }
        //Get entry info
        string usernameWithGUID = previousName + "_" + CarryoverInfo.Instance.uniqueID;

        // This is a lookup by exact key, and an empty reply text is treated as "no such entry".
        WWW unityWeb = new WWW(webURL + publicCode + "/pipe-get/" + WWW.EscapeURL(usernameWithGUID));
        yield return unityWeb;
        //Get Error
        if (string.IsNullOrEmpty(unityWeb.error))
        {
            Debug.Log("Got: " + unityWeb.text);
            if (string.IsNullOrEmpty(unityWeb.text) == false)
            {
                // Only the first parsed line is used, both for the old email and for the time.
                HighscoreEntry[] highscore = FormatHighScores(unityWeb.text);

                //If no email is being input
                if (newEmail == false)
                {
                    //Use old email
                    email = highscore[0].email;
                }

                //Delete old entry
                WWW unityWeb2 = new WWW(webURL + privateCode + "/delete/" + WWW.EscapeURL(usernameWithGUID));
                yield return unityWeb2;
                //Get Error
                if (string.IsNullOrEmpty(unityWeb2.error))
                {
                    // The stored score is turned back into seconds and added again under the new
                    // name. UploadNewHighscore subtracts from 100000 once more, so 99875 becomes
                    // 125 and is stored again as 99875, which keeps the same time.
                    Debug.Log("Got: " + unityWeb2.text);
                    //Add new entry
                    AddNewHighscore(newName, (100000 - (int)highscore[0].time), email);
                }
                else
                {
                    // For some reason there was an error deleting
                    Debug.Log("Error Deleting: " + unityWeb2.error);
                    userNameChanged = -1;
                }
            }
            else
            {
                //Username doesn't exist
                Debug.Log("Username does not exist");
                userNameChanged = -1;
            }
        }
        else
        {
            // For some reason there was an error accessing the score
            Debug.Log("Error Downloading: " + unityWeb.error);
            userNameChanged = -1;
        }
    }

    IEnumerator DownloadSpecificHighscoreFromDatabase(string name)
    {
        //Set name etc
        string usernameWithGUID = name + "_" + CarryoverInfo.Instance.uniqueID;

        WWW unityWeb = new WWW(webURL + publicCode + "/pipe-get/" + WWW.EscapeURL(usernameWithGUID));
        yield return unityWeb;
        //Get Error
        if (string.IsNullOrEmpty(unityWeb.error))
        {
            // This needs a scene object named YourScore with Position, Name and Time children, and
            // it is looked up only after the request succeeds.
            Transform playerBoard = GameObject.Find("YourScore").transform;

            // An empty reply clears the three fields rather than leaving a previous entry on
            // screen.
            if (string.IsNullOrEmpty(unityWeb.text) == false)
            {
                HighscoreEntry[] highscore = FormatHighScores(unityWeb.text);

                PrintHighscore(playerBoard, highscore[0]);
                OutlineSelf(playerBoard, highscore[0]);
            }
            else
            {
                //Username doesn't exist
                playerBoard.Find("Position").GetComponent<Text>().text = string.Empty;
                playerBoard.Find("Name").GetComponent<Text>().text = string.Empty;
                playerBoard.Find("Time").GetComponent<Text>().text = string.Empty;
            }
        }
        else
        {
            // For some reason there was an error accessing the score
            Debug.Log("Error Downloading: " + unityWeb.error);
        }
    }

    IEnumerator UploadNewHighscore(string username, int seconds, string email)
    {
        //Make adjustments
        string usernameWithGUID = username + "_" + CarryoverInfo.Instance.uniqueID;

        // The score is 100000 minus seconds, so 125 seconds is sent as 99875. The next path part
        // is 0 and the email travels as the text field.
        WWW unityWeb = new WWW(webURL + privateCode + "/add/" + WWW.EscapeURL(usernameWithGUID) + "/" + (100000 - seconds) + "/0/" + WWW.EscapeURL(email));
        yield return unityWeb;
        //Get Error
        if (string.IsNullOrEmpty(unityWeb.error))
        {
            Debug.Log("Upload Done!" + unityWeb.error);
            // Signals to pollers of userNameChanged that the rename or email upload has finished.
            userNameChanged = 1;
        }
        else
        {
            Debug.Log("Error uploading: " + unityWeb.error);
            userNameChanged = -1;
        }
    }

    public void UploadAndPosition(string username, int seconds)
    {
        StartCoroutine(UploadAndPositionRoutine(username, seconds));
    }
    IEnumerator UploadAndPositionRoutine(string username, int seconds)
    {
        // This is set before the first yield, so a caller polling right after UploadAndPosition
        // sees -1 until this run ends.
        uploadAndGetPositionResult = -1;
        //Make adjustments
        string usernameWithGUID = username + "_" + CarryoverInfo.Instance.uniqueID;

        // Uses the same add request as UploadNewHighscore, but without the trailing fields.
        WWW unityWeb = new WWW(webURL + privateCode + "/add/" + WWW.EscapeURL(usernameWithGUID) + "/" + (100000 - seconds));
        yield return unityWeb;
        //Get Error
        if (string.IsNullOrEmpty(unityWeb.error))
        {
            Debug.Log("Upload Done!" + unityWeb.error);

            //Give it a little time to update
            yield return new WaitForSeconds(0.2f);

            // Reads the entry back to learn the position the server gave it.
            WWW unityWeb2 = new WWW(webURL + publicCode + "/pipe-get/" + WWW.EscapeURL(usernameWithGUID));
            yield return unityWeb2;
            //Get Error
            if (string.IsNullOrEmpty(unityWeb2.error))
            {
                // If the reply is empty, the result is left at -1.
                Debug.Log("Got from online: " + unityWeb2.text);
                //Username exist
                if (string.IsNullOrEmpty(unityWeb2.text) == false)
                {
                    //Formats the online and get highscore entries
                    HighscoreEntry[] highscore = FormatHighScores(unityWeb2.text);
                    uploadAndGetPositionResult = highscore[0].position;
                }
            }
            else
            {
                uploadAndGetPositionResult = -2;
                // For some reason there was an error accessing the score
                Debug.Log("Error Downloading: " + unityWeb2.error);
            }
        }
        else
        {
            uploadAndGetPositionResult = -2;
            Debug.Log("Error uploading: " + unityWeb.error);
        }
    }

    IEnumerator DownloadHighscoresFromDatabase()
    {
        // Asks for numOfScoresToShow entries in the '|'-separated format that FormatHighScores
        // parses.
        WWW unityWeb = new WWW(webURL + publicCode + "/pipe/" + numOfScoresToShow + "/");
        yield return unityWeb;
        //Get Error
        if (string.IsNullOrEmpty(unityWeb.error))
        {
            HighscoreEntry[] highscore = FormatHighScores(unityWeb.text);
            // Fills rows in rank order. A reply shorter than the row count leaves the later rows
            // with their old text.
            for (int i = 0; i < highscore.Length; i++)
            {
                PrintHighscore(highscoreEntries[i], highscore[i]);
                OutlineSelf(highscoreEntries[i], highscore[i]);
            }
        }
        else
        {
            Debug.Log("Error uploading: " + unityWeb.error);
        }
    }

    /// <summary>
    /// Expects Position, Name and Time children under the row; position 1 is shown as "1. ".
    /// </summary>
    private void PrintHighscore(Transform transform, HighscoreEntry highscore)
    {
        transform.Find("Position").GetComponent<Text>().text = (highscore.position) + ". ";
        transform.Find("Name").GetComponent<Text>().text = highscore.username;
        transform.Find("Time").GetComponent<Text>().text = highscore.GetFormatedTime();
    }

    private void OutlineSelf(Transform transform, HighscoreEntry highscore)
    {
        //Outline self, after dropping the outlines of the row's earlier entry
        foreach (Outline old in transform.GetComponentsInChildren<Outline>())
        {
            // Destroy takes effect at the end of the frame. Rows are reused between downloads, so
            // without this an outline from an earlier entry would remain.
            Destroy(old);
        }
        // Both the name and the unique ID must match the local player, so another player with the
        // same name is not outlined.
        if (CarryoverInfo.Instance.playerName + "_" + CarryoverInfo.Instance.uniqueID == highscore.GetNameAndGUID())
        {
            // Iterating a Transform visits only its direct children, so each top-level text of the
            // row gets its own Outline.
            foreach (Transform texts in transform)
            {
                Outline outline = texts.gameObject.AddComponent<Outline>();
                outline.effectColor = new Color(0f, 0f, .7f);
                outline.effectDistance = new Vector2(2.5f, -2f);
            }
        }
    }

    /// <summary>
    /// Splits the reply into one entry per line and splits each line on '|'. Field 0 is name_ID,
    /// field 1 the stored score, field 3 the text kept as email, and field 5 a zero-based index
    /// that becomes a 1-based position. For example, "Ann_b_x9|99875|0|m|d|0" gives name "Ann_b",
    /// ID "x9", time 99875 and position 1.
    /// </summary>
    private HighscoreEntry[] FormatHighScores(string textStream)
    {
        // RemoveEmptyEntries drops a trailing newline, so an empty reply yields an empty array.
        string[] entries = textStream.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        HighscoreEntry[] highscore = new HighscoreEntry[entries.Length];

        for (int i = 0; i < entries.Length; i++)
        {
            string[] entryInfo = entries[i].Split(new[] { '|' });
            string[] userNameWithUniqueID = entryInfo[0].Split(new[] { '_' });
            string username = userNameWithUniqueID[0];
            string uniqueID = string.Empty;
            // A name with no underscore keeps the whole field and gets an empty ID.
            if(userNameWithUniqueID.Length>1)
            {
                // The ID follows the last underscore; a name may hold underscores of its own.
                username = entryInfo[0].Substring(0, entryInfo[0].LastIndexOf('_'));
                uniqueID = userNameWithUniqueID[userNameWithUniqueID.Length - 1];
            }
            // int.Parse throws on a malformed field, which ends the calling coroutine.
            int time = int.Parse(entryInfo[1]);

            highscore[i] = new HighscoreEntry(int.Parse(entryInfo[5]) + 1, username, time, uniqueID, entryInfo[3]);
        }
        return highscore;
    }
}

/// <summary>
/// Holds one parsed leaderboard line; time keeps the stored reversed score, not seconds.
/// </summary>
public class HighscoreEntry
{
    public int position;
    public string username;
    public float time;
    public string uniqueID;
    public string email;

    public HighscoreEntry(int position, string username, float time, string uniqueID, string email)
    {
        this.position = position;
        this.username = username;
        this.time = time;
        this.uniqueID = uniqueID;
        this.email = email;
    }
    
    /// <summary>
    /// Rebuilds the online key so it can be compared with the local player's name and ID.
    /// </summary>
    public string GetNameAndGUID()
    {
        return username + "_" + uniqueID;
    }

    /// <summary>
    /// For example, a stored 96275 gives 3725 seconds, shown as 1:02:05; hours are not zero-padded.
    /// </summary>
    public string GetFormatedTime()
    {
        //To get the raw seconds
        int usedTimerSeconds = (int)this.time;
        //Since it's formatted to be reverse it's reversed here
        usedTimerSeconds = 100000 - usedTimerSeconds;
        string seconds, minutes, hours;
        seconds = (usedTimerSeconds % 60).ToString("00");
        minutes = ((usedTimerSeconds % 3600) / 60).ToString("00");
        // Taking the value modulo 216000 before dividing by 3600 keeps hours in the range 0–59.
        hours = ((usedTimerSeconds % 216000) / 3600).ToString("0");
        string timer = hours + ":" + minutes + ":" + seconds;
        return timer;
    }
}
