using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Game-wide manager kept across scenes: the save, powers, music layers, the overall run timer and
/// the references every scene reaches through Instance. A second one in a later scene destroys
/// itself, so the first one and its loaded save stay.
/// </summary>
public class CarryoverInfo : MonoBehaviour
{
    public static CarryoverInfo Instance;

    public enum SoundLevel
    {
        main,
        e1,
        e2,
        e3,
        e4,
        e5
    }

    [Header("Object References")]
    public AudioManager audioManager;
    public Timer timerRef;
    public LevelTimer levelTimerInst;
    public LevelText levelTextRef;
    public HighScores highscoreRef;
    public Text secretDisplayInst;

    [Header("Save")]
    public SaveData saveData;
    public Dictionary<int, LevelData> levelDataList;
    public int furthestLevel;
    public string playerName;
    public Guid uniqueID;
    public int currentLevel;
    // 0 means no cap in UpdateLevelSelect
    public int maxLevel;

    [Header("PowerUps")]
    public bool hasPushPower;
    public bool hasCrystalPower;
    public bool hasMagnetPower;

    [Header("Music")]
    public SoundLevel currentSoundLevel;
    public float musicFadeTime = 1f;
    SoundLevel playingSoundLevel;

    [Header("Timers")]
    public bool startTimer;
    public float theTimeStartGame;
    public int totalSeconds;
    public bool useTimer;
    public bool isFadingToBlack;

    [Header("State")]
    public bool checkpointUsed;
    public bool doFade;
    public bool mouseLocked;
    public bool fromSceneSelect;
    public bool wonGame;
    public bool isSpeedrun;
    public bool enterLevelFromMenu;
    public bool skipBoss1Anim;
    public bool lvl5State;
    public Vector2 lastRalphVelocity;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        saveData = SaveManager.LoadGameData(out bool wasEmpty);
        levelDataList = saveData.levelDataList;
        furthestLevel = saveData.furthestLevel;
        playerName = saveData.playerName;
        uniqueID = saveData.uniqueID;
        currentLevel = saveData.currentLevel;
    }

    void Start()
    {
        ShowTimer();
        PlayMenuMusic();
    }

    void Update()
    {
        if (startTimer)
        {
            theTimeStartGame += Time.deltaTime;
            totalSeconds = (int)theTimeStartGame;
        }

        // RalphController sets the band every frame; only a change fades the layers.
        if (currentSoundLevel != playingSoundLevel)
        {
            ChangeMusic(currentSoundLevel, musicFadeTime);
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (Instance == this)
        {
            PlayMenuMusic();
        }
    }

    /// <summary>
    /// In a menu the level layers stop, so IntroButtons.SpecificLevel can start them again, and the
    /// menu theme plays.
    /// </summary>
    void PlayMenuMusic()
    {
        string scene = SceneManager.GetActiveScene().name;
        if (scene != "IntroMenu" && scene != "LevelSelect")
        {
            return;
        }
        audioManager.Stop("Main");
        for (int i = 1; i <= 5; i++)
        {
            audioManager.Stop("Main_e" + i);
        }
        if (!audioManager.IsPlaying("MainTheme"))
        {
            audioManager.PlayToStop("MainTheme");
        }
    }

    public void SaveEverything()
    {
        saveData = new SaveData(furthestLevel, playerName, saveData.totalPlaytimeSeconds, levelDataList, uniqueID, currentLevel);
        SaveManager.SaveGameData(saveData);
    }

    /// <summary>
    /// Called after NextLevelScript raised currentLevel: a new level becomes the furthest one.
    /// </summary>
    public void HandleLevelEnd()
    {
        if (currentLevel > furthestLevel)
        {
            furthestLevel = currentLevel;
        }
        SaveEverything();
    }

    public void GetPowers(out bool push, out bool crystal, out bool magnet)
    {
        push = hasPushPower;
        crystal = hasCrystalPower;
        magnet = hasMagnetPower;
    }

    /// <summary>
    /// "Main" always sounds; layers Main_e1 to Main_e5 up to the level fade in, the others fade out.
    /// </summary>
    public void ChangeMusic(SoundLevel level, float fadeTime)
    {
        playingSoundLevel = level;
        currentSoundLevel = level;
        for (int i = 1; i <= 5; i++)
        {
            string layer = "Main_e" + i;
            float volume = i <= (int)level ? Array.Find(audioManager.sounds, sound => sound.name == layer).volume : 0;
            audioManager.FadeToVolume(layer, volume, fadeTime);
        }
    }

    public void ResetTimer()
    {
        theTimeStartGame = 0;
        totalSeconds = 0;
    }

    /// <summary>
    /// Resumes or halts the overall run time; it only counts once RemoveBars has started the run.
    /// </summary>
    public void StartOverallTimer(bool start)
    {
        timerRef.pause = !start;
        startTimer = start && timerRef.initiated;
    }

    public void ShowTimer()
    {
        timerRef.text.enabled = useTimer;
    }

    public void FadeToBlackOverlay(float time, float fromAlpha, float toAlpha)
    {
        StartCoroutine(FadeOverlay(time, fromAlpha, toAlpha));
    }

    IEnumerator FadeOverlay(float time, float fromAlpha, float toAlpha)
    {
        isFadingToBlack = true;
        Image overlay = GameObject.Find("FadeDeath").GetComponent<Image>();
        Color from = new Color(0, 0, 0, fromAlpha);
        Color to = new Color(0, 0, 0, toAlpha);
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            overlay.color = Color.Lerp(from, to, t / time);
            yield return null;
        }
        overlay.color = to;
        isFadingToBlack = false;
    }
}
