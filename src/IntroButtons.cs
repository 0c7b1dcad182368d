/*
 * Handles menu and pause buttons, moving between scenes while keeping run state in the shared
 * CarryoverInfo instance. Starting a level saves, stops the menu music, sets the player's powers
 * from the level number and records the current level. From IntroMenu or LevelSelect the level
 * loads asynchronously behind a menu zoom; from elsewhere it loads directly. Returning to level
 * select from the pause options also loads asynchronously and holds activation until the fade to
 * black ends. Opening options sets Time.timeScale to 0, and the close, restart and leave paths set
 * it back to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;

public class IntroButtons : MonoBehaviour
{
    public GameObject optionsPanel;
    public Text nameTextField;
    public InputField inputTextField;

    /// <summary>
    /// Shared by MenuFakeZoom and DoLast, which each allow activation once loading reaches 0.9.
    /// </summary>
    AsyncOperation asyncSceneLoad;
    // Start is called before the first frame update
    public void Start()
    {
    }

    #region General Functions
    public void OpenSettings()
    {
        SceneManager.LoadScene("SettingsMenu");
    }

    public void UseTimer()
    {
        CarryoverInfo.Instance.useTimer = !CarryoverInfo.Instance.useTimer;
        CarryoverInfo.Instance.ShowTimer();
    }
    #endregion

    #region To access levels
    public void StartGame()
    {
        //This function can only be accessed in the intro menu
        CarryoverInfo.Instance.fromSceneSelect = false;
        CarryoverInfo.Instance.SaveEverything();
        // Powers are cleared here, and then SpecificLevel sets them again from the chosen level.
        CarryoverInfo.Instance.hasPushPower = false;
        CarryoverInfo.Instance.hasCrystalPower = false;
        CarryoverInfo.Instance.hasMagnetPower = false;

        //Set current level back if the game was finished
        if (CarryoverInfo.Instance.wonGame || CarryoverInfo.Instance.furthestLevel > CarryoverInfo.Instance.maxLevel)
        {
            // Once the game is won or furthestLevel has passed maxLevel, the game resumes
            // currentLevel instead of the furthest level.
            SpecificLevel(CarryoverInfo.Instance.currentLevel);
        }
        else
        {
            SpecificLevel(CarryoverInfo.Instance.furthestLevel);
        }
    }

    public void StartSpeedrun()
    {
        CarryoverInfo.Instance.fromSceneSelect = false;
        CarryoverInfo.Instance.isSpeedrun = true;
        CarryoverInfo.Instance.SaveEverything();
        CarryoverInfo.Instance.hasPushPower = false;
        CarryoverInfo.Instance.hasCrystalPower = false;
        CarryoverInfo.Instance.hasMagnetPower = false;

        // A speedrun always starts at level 1 with the timer shown. UseTimer toggles, so it is
        // called only when the timer is off.
        if (!CarryoverInfo.Instance.useTimer)
        {
            UseTimer();
        }
        SpecificLevel(1);
    }

    void UpdateButtonInfo()
    {
        // Requires Canvas/LevelPanel, whose children are the level buttons in order, with child 0
        // for level 1.
        Transform levelPanel = GameObject.Find("Canvas/LevelPanel").transform;

        for (int i = 1; i <= levelPanel.childCount; i++)
        {
            Transform child = levelPanel.GetChild(i - 1);

            // Buttons up to furthestLevel are shown. The first one beyond it is hidden and the
            // loop stops, leaving later buttons as they were.
            if (CarryoverInfo.Instance.saveData.furthestLevel >= i)
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
                break;
            }

            // levelDataList is indexed by level number, so its element 0 is never read here.
            if( CarryoverInfo.Instance.levelDataList[i].foundSecret)
            {
                child.Find("CM").GetComponent<Image>().enabled = true;
            }
            // For example, a bestTime of 75.36 shows "Best: 01:15.3"; 3601 seconds or more shows
            // "Too slow".
            if (CarryoverInfo.Instance.levelDataList[i].bestTime < 3601)
            {
                float totalSeconds = CarryoverInfo.Instance.levelDataList[i].bestTime;
                string minutes = Mathf.Floor((totalSeconds % 3600) / 60).ToString("00");
                string seconds = (Mathf.Floor(totalSeconds % 60 * 10) / 10).ToString("00.0");
                child.Find("BT").GetComponent<Text>().text = "Best: " + minutes + ":" + seconds;
            }
            else
            {
                child.Find("BT").GetComponent<Text>().text = "Too slow";
            }
        }
    }

    public void LevelSelect()
    {
        CarryoverInfo.Instance.isSpeedrun = false;

        //Fix for in menu level select
        CarryoverInfo.Instance.timerRef.ResetTimer();
        CarryoverInfo.Instance.ResetTimer();
        CarryoverInfo.Instance.totalSeconds = 0;

        // The level timer stops here. SpecificLevel restarts it because fromSceneSelect is set
        // just below.
        CarryoverInfo.Instance.levelTimerInst.ResetTimer();
        CarryoverInfo.Instance.levelTimerInst.initiated = false;
        CarryoverInfo.Instance.fromSceneSelect = true;

        SceneManager.LoadScene("LevelSelect");
    }
    public void LevelSelectFromOptions()
    {
        CarryoverInfo.Instance.isSpeedrun = false;

        CarryoverInfo.Instance.timerRef.ResetTimer();
        CarryoverInfo.Instance.timerRef.initiated = false;
        CarryoverInfo.Instance.totalSeconds = 0;
        CarryoverInfo.Instance.ResetTimer();

        CarryoverInfo.Instance.levelTimerInst.ResetTimer();
        CarryoverInfo.Instance.levelTimerInst.initiated = false;

        // Options had set timeScale to 0, so it is restored before the fade and the load begin.
        Time.timeScale = 1;
        // Freezes the player and clears its tag, so later searches for the Player tag no longer
        // find it.
        GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        GameObject.FindGameObjectWithTag("Player").tag = "Untagged";

        // With activation off, Unity holds the load at 0.9 progress until DoLast allows it.
        asyncSceneLoad = SceneManager.LoadSceneAsync("LevelSelect");
        asyncSceneLoad.allowSceneActivation = false;

        CarryoverInfo.Instance.FadeToBlackOverlay(2f, 0, 1);
        StartCoroutine(DoLast());
        
    }

    void LevelSelectFromOptionsContinued()
    {
        // Runs only after the fade has finished, called from DoLast.
        optionsPanel.SetActive(false);

        CarryoverInfo.Instance.fromSceneSelect = true;

        CarryoverInfo.Instance.checkpointUsed = false;
        CarryoverInfo.Instance.lvl5State = false;
        CarryoverInfo.Instance.SaveEverything();
    
        CarryoverInfo.Instance.StartOverallTimer(false);
    }

    public void QuitGame()
    {
        CarryoverInfo.Instance.SaveEverything();
        Application.Quit();
    }

    public void EndScene()
    {
        SceneManager.LoadScene("Test4");
    }
    public void SpecificLevel(int level)
    {
        //Reason it isn't set in awake, is because it gets destroyed by carryover manager that enters in the intro menu scene. Since It only saves in awake.
        if (SceneManager.GetActiveScene().name == "IntroMenu" && CarryoverInfo.Instance.playerName == string.Empty)
        {
            CarryoverInfo.Instance.playerName = "Anonymous";
        }
        CarryoverInfo.Instance.SaveEverything();

        //Fade and stop music when entering level function
        CarryoverInfo.Instance.audioManager.FadeToVolume("MainTheme", 0, 2, true);
        CarryoverInfo.Instance.audioManager.PlayToStop("Main");
        // Stops Main_e1 through Main_e5 in addition to Main.
        for (int i = 1; i <= 5; i++)
        {
            CarryoverInfo.Instance.audioManager.PlayToStop("Main_e" + i);
        }
        CarryoverInfo.Instance.ChangeMusic(CarryoverInfo.SoundLevel.main, 0);
        //Fix for not being reset if continuing
        if(CarryoverInfo.Instance.fromSceneSelect)
        {
            // Entering from level select restarts the level timer from 0, running and unpaused.
            CarryoverInfo.Instance.levelTimerInst.ResetTimer();
            CarryoverInfo.Instance.levelTimerInst.initiated = true;
            CarryoverInfo.Instance.levelTimerInst.paused = false;
        }
        CarryoverInfo.Instance.currentLevel = level;

        CarryoverInfo.Instance.StartOverallTimer(true);

        // Powers by level: 1 or below gets none, 2–13 gets push, 14–22 gets push and magnet, and
        // above 22 gets all three. For example, level 15 has push and magnet only.
        if (level <= 1)
        {
            CarryoverInfo.Instance.hasPushPower = false;
            CarryoverInfo.Instance.hasMagnetPower = false;
            CarryoverInfo.Instance.hasCrystalPower = false;
        }
        else if (level >= 2 && level <= 13)
        {
            CarryoverInfo.Instance.hasPushPower = true;
            CarryoverInfo.Instance.hasMagnetPower = false;
            CarryoverInfo.Instance.hasCrystalPower = false;
        }
        else if (level >= 14 && level <= 22)
        {
            CarryoverInfo.Instance.hasPushPower = true;
            CarryoverInfo.Instance.hasMagnetPower = true;
            CarryoverInfo.Instance.hasCrystalPower = false;
        }
        else if (level > 22)
        {
            CarryoverInfo.Instance.hasPushPower = true;
            CarryoverInfo.Instance.hasMagnetPower = true;
            CarryoverInfo.Instance.hasCrystalPower = true;
        }

        // From a menu scene the load starts inside MenuFakeZoom, and enterLevelFromMenu records
        // that this path was taken.
        if (SceneManager.GetActiveScene().name == "IntroMenu" ||SceneManager.GetActiveScene().name == "LevelSelect")
        {
            StartCoroutine(MenuFakeZoom(level));
            CarryoverInfo.Instance.enterLevelFromMenu = true;
        }
        else
        {
            SpecificLevelContinued(level, false);
        }
    }
    /// <summary>
    /// When loadingAsync is true the scene is already loading, so only the level-text fade runs;
    /// level 1 skips that fade.
    /// </summary>
    void SpecificLevelContinued(int level, bool loadingAsync)
    {
        if (!loadingAsync)
        {
            SceneManager.LoadScene("Level" + level.ToString());
        }

        if (level != 1)
        {
            CarryoverInfo.Instance.levelTextRef.FadeOut();
        }
    }


    public void StartMenu()
    {
        CarryoverInfo.Instance.fromSceneSelect = false;
        Time.timeScale = 1;
        SceneManager.LoadScene("IntroMenu");
    }

    #endregion

    #region To restart
    public void RestartCP()
    {
        //Fix for cp error
        GameObject.FindWithTag("Player").GetComponent<PlayerDie>().Die(PlayerDie.DeathType.None);

        optionsPanel.SetActive(false);
        // The level timer is kept once a checkpoint has been used, so a checkpoint restart does
        // not zero it.
        if (!CarryoverInfo.Instance.checkpointUsed)
        {
            CarryoverInfo.Instance.levelTimerInst.ResetTimer();
        }
        Time.timeScale = 1;
    }

    public void RestartLevel()
    {
        // LoadScene completes on the next frame, so the lines below still run in the current scene
        // first.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        optionsPanel.SetActive(false);

        CarryoverInfo.Instance.levelTimerInst.ResetTimer();
  
        Time.timeScale = 1;
    }
    #endregion

    #region Options
    public void OpenOptions()
    {
        // Pauses everything driven by scaled time until CloseOptions or a restart sets it back to
        // 1.
        Time.timeScale = 0;
        optionsPanel.SetActive(true);
    }
    public void CloseOptions()
    {
        Time.timeScale = 1;
        optionsPanel.SetActive(false);
    }
    #endregion

    IEnumerator DoLast()
    {
        // Waits frame by frame for the fade to finish before saving state and releasing the scene.
        while (CarryoverInfo.Instance.isFadingToBlack)
        {
            yield return null;
        }

        LevelSelectFromOptionsContinued();

        // Unity stops a held load at 0.9 progress, so this loop ends once loading is done.
        while (asyncSceneLoad.progress <= 0.89f)
        {
            yield return null;
        }

        asyncSceneLoad.allowSceneActivation = true;
    }

    IEnumerator MenuFakeZoom(int level)
    {
        asyncSceneLoad = SceneManager.LoadSceneAsync("Level" + level.ToString());
        asyncSceneLoad.allowSceneActivation = false;

        Transform canvas = GameObject.Find("MainMenuCanvas").transform;

        CanvasGroup group = canvas.GetComponent<CanvasGroup>();
        Transform caveSides = canvas.Find("CaveSides");
        Transform MainMenuPanel = canvas.Find("MainMenuPanel");

        group.interactable = false;

        // Alpha drops by deltaTime/1.8 each frame, which takes about 1.8 seconds from full.
        // Meanwhile CaveSides grows by 1 in scale per second and MainMenuPanel by 0.5.
        while (group.alpha > 0)
        {
            group.alpha -= Time.deltaTime/1.8f;
            caveSides.localScale += Vector3.one*(Time.deltaTime/1);
            MainMenuPanel.localScale += Vector3.one*(Time.deltaTime/2);
            yield return null;
        }

        // Passes true so that a second load is not started.
        SpecificLevelContinued(level, true);

        while (asyncSceneLoad.progress <= 0.89f)
        {
            yield return null;
        }

        asyncSceneLoad.allowSceneActivation = true;
    }
}
