/*
 * When the player enters this trigger, records the finished level's time and Ralph's velocity in
 * CarryoverInfo, then loads either the next scene by build index or LevelSelect in the background.
 * The new scene stays unactivated for at least one second and until loading reaches its
 * pre-activation point. Then the level text and timer are reset and the scene is switched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NextLevelScript : MonoBehaviour
{
    bool loaded;
    public bool reloadSkippedAnims;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        //if player, load new scene
        if (collision.tag == "Player")
        {
            //used for raptor cutscene, so it cuts back to Ralph's sprite animation
            if(reloadSkippedAnims)
            {
                CarryoverInfo.Instance.skipBoss1Anim = false;
            }

            //prevent coroutine from hitting this zone more than once
            if (!loaded)
            {
                loaded = true;
                StartCoroutine(LoadNewScene());
            }
        }
    }

    IEnumerator LoadNewScene()
    {
        //set checkpoint to false
        CarryoverInfo.Instance.checkpointUsed = false;
        CarryoverInfo.Instance.lvl5State = false;

        //pause, and save time
        if (CarryoverInfo.Instance.levelTimerInst.theTime > 0f)
        {
            // Runs before currentLevel is incremented below, so the best time is stored under the
            // level just finished.
            SaveBetterTime();
            CarryoverInfo.Instance.levelTimerInst.paused = true;
        }

        GC.Collect();

        //Save ralph's velocity
        CarryoverInfo.Instance.lastRalphVelocity = GameObject.Find("Ralph").GetComponent<Rigidbody2D>().velocity;

        GameObject.Find("Ralph").GetComponent<RalphController>().camInst.GetComponent<SmoothFollow2D>().ZoomOut(0f);

        //This will load the next scene
        int sceneToLoad;
        bool showNextLevelText;
		
        // Replaying an earlier level from scene select returns to LevelSelect instead of
        // advancing; -1 marks that choice.
        if (CarryoverInfo.Instance.fromSceneSelect && CarryoverInfo.Instance.furthestLevel != CarryoverInfo.Instance.currentLevel)
        {
            CarryoverInfo.Instance.levelTimerInst.paused = false;
            CarryoverInfo.Instance.StartOverallTimer(false);
            sceneToLoad = -1;
            showNextLevelText = false;
        }
        else
        {
            sceneToLoad = SceneManager.GetActiveScene().buildIndex + 1;
            showNextLevelText = true;
        }

        CarryoverInfo.Instance.currentLevel++;
        CarryoverInfo.Instance.HandleLevelEnd();

        AsyncOperation asyncSceneLoad;

        if (sceneToLoad == -1)
        {
            asyncSceneLoad = SceneManager.LoadSceneAsync("LevelSelect");
        }
        else
        {
            asyncSceneLoad = SceneManager.LoadSceneAsync(sceneToLoad);
        }
        // While activation is disallowed, Unity holds load progress at 0.9, which the loop below
        // waits for.
        asyncSceneLoad.allowSceneActivation = false;

        
        // Forces at least one second before activation, even if loading finished sooner.
        yield return new WaitForSeconds(1f);
        
        
        while (asyncSceneLoad.progress <= 0.89f)
        {
            yield return null;
        }


		// Skipped after the final level: with maxLevel 10, finishing level 10 makes currentLevel
		// 11, which equals maxLevel + 1.
		if (CarryoverInfo.Instance.currentLevel != CarryoverInfo.Instance.maxLevel + 1 && showNextLevelText)
        {
            //Fade out and reset the level text overlay
            CarryoverInfo.Instance.levelTextRef.FadeOut();
            
            //re-start Level Timer
            CarryoverInfo.Instance.levelTimerInst.paused = false;
            CarryoverInfo.Instance.levelTimerInst.ResetTimer();
        }

        asyncSceneLoad.allowSceneActivation = true;
    }

    public void SaveBetterTime()
    {
        // Only a strictly lower time replaces the record, so an equal time leaves it unchanged.
        if (CarryoverInfo.Instance.levelTimerInst.theTime < CarryoverInfo.Instance.levelDataList[CarryoverInfo.Instance.currentLevel].bestTime)
        {
            CarryoverInfo.Instance.levelDataList[CarryoverInfo.Instance.currentLevel].bestTime = CarryoverInfo.Instance.levelTimerInst.theTime;
        }
    }
}
