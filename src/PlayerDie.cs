/*
 * Handles the player's death: picks a sound by cause, raises the static OnPlayerDie event,
 * disables the listed components, fades the screen to black and reloads the current scene. Trigger
 * contact and the t key lead to Die. Water tiles lead to DieWater, which runs the same event,
 * disabling, fade and reload after a 0.1 s delay. Retagging the player as Untagged on contact
 * makes later triggers fail the tag check, so a death starts only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class PlayerDie : MonoBehaviour
{

    /// <summary>
    /// Deactivate skips null entries.
    /// </summary>
    [SerializeField] private MonoBehaviour[] componentsToDeactivate;
    [SerializeField] private Renderer rendererToDeactivate;
    Image fadeIMG;
    Color fullBlack;
    Color transparent;
    /// <summary>
    /// With DeathFadeOut's 0.15 s delay and 0.15 s fade, the screen is black at about 0.3 s, before
    /// the reload at 0.4 s.
    /// </summary>
    private float waitBeforeRestart = 0.4f;
    private GameObject pieces;

    public static event EventHandler OnPlayerDie;

    public enum DeathType
    {
        None,
        RobotDrill,
        Drown,
        Waterfall
    }

    // Start is called before the first frame update
    void Start()
    {
        fullBlack = new Color(0, 0, 0, 1);
        transparent = new Color(0, 0, 0, 0);

        // Transform.Find returns null when the child is missing, and reading gameObject then
        // throws.
        pieces = transform.Find("RalphPieces").gameObject;
        // The level timer resets only on a fresh start, not after a checkpoint.
        if(!CarryoverInfo.Instance.checkpointUsed){
            CarryoverInfo.Instance.levelTimerInst.ResetTimer();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown("t")){
            // reset scene
            if(SceneManager.GetActiveScene().name != "Level1"){
                Die(DeathType.None);
            }
        }
    }


    void OnTriggerEnter2D(Collider2D collider){
        if(this.gameObject.tag == "Player"){
            if(collider.gameObject.tag == "Lethal"){
                // Cleared first, so the tag check fails for any trigger that follows.
                this.gameObject.tag = "Untagged";
                Die(DeathType.RobotDrill);
            }else if(collider.gameObject.tag == "Waterfall"){
                this.gameObject.tag = "Untagged";
                Die(DeathType.Waterfall);
            }else if(collider.gameObject.tag == "WaterTiles"){
                this.gameObject.tag = "Untagged";
                // Water tiles skip Die, so the renderer stays enabled and no pieces scatter.
                DieWater();
            }
        }
    }

    public void Die(DeathType deathType){
        GetComponent<RalphController>().DeathFace(false);
        // play death noise
        switch(deathType){
            case DeathType.RobotDrill:
                CarryoverInfo.Instance.GetComponent<AudioManager>().Play("Die");
                break;
            case DeathType.Waterfall:
                CarryoverInfo.Instance.GetComponent<AudioManager>().Play("DieWaterfall");
                break;
            case DeathType.Drown:
                DieWater();
                break;
        }
        
        
        InvokeDeathEvent();
        Deactivate();
        rendererToDeactivate.enabled = false;
        // Only a drill death scatters pieces.
        if (deathType == DeathType.RobotDrill) {
            DeathPieces();
        }
        StartCoroutine(DeathFadeOut());
        CallWaitAndReloadScene(waitBeforeRestart);
    }

    public void DieWater(){
        GetComponent<RalphController>().DeathFace(true);
        // Splits evenly between two drowning sounds, each at a random pitch from 0.8 to 1.2.
        float soundChoice = UnityEngine.Random.Range(0.0f, 1.0f);
        float pitch = UnityEngine.Random.Range(0.8f, 1.2f);
        if(soundChoice < 0.5f){
            CarryoverInfo.Instance.audioManager.Play("DieDrowning1", pitch);
        }else{
            CarryoverInfo.Instance.audioManager.Play("DieDrowning2", pitch);
        }   
        // The delay puts the reload at about 0.5 s after DieWater runs.
        StartCoroutine(WaterWait());
    }

    public void Deactivate()
    {
        for(int i = 0; i < componentsToDeactivate.Length; i++){
            if (componentsToDeactivate[i] != null)
            {
                componentsToDeactivate[i].enabled = false;
            }
        }
    }

    private void InvokeDeathEvent(){
        // The null-conditional call does nothing when there are no subscribers; the event
        // arguments are passed as null.
        OnPlayerDie?.Invoke(this, null);
    }

    // Wait, then reload the scene
    public void CallWaitAndReloadScene(float seconds)
    {
        // The string form must match the coroutine's method name exactly.
        StartCoroutine("WaitAndReloadScene", seconds);
    }

    // Wait before reloading the scene
    private IEnumerator WaitAndReloadScene(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        ReloadScene();
    }

    public void ReloadScene()
    {
        // Reloads by build index, so the same scene starts fresh.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    IEnumerator WaterWait(){
        // Wait 0.1 seconds in a coroutine
        yield return new WaitForSeconds(0.1f);
        InvokeDeathEvent();
        Deactivate();
        StartCoroutine(DeathFadeOut());
        CallWaitAndReloadScene(waitBeforeRestart);
    }
    public void FadeBackIn(){
        StartCoroutine(DeathFadeIn());
    }

    IEnumerator DeathFadeOut(){
        fadeIMG = GameObject.Find("FadeDeath").GetComponent<Image>();
        // Sets CarryoverInfo's doFade flag before the fade begins.
        CarryoverInfo.Instance.doFade = true;
        yield return new WaitForSeconds(0.15f);
        float fadeTime = 0.15f;
            // Starting t at 0.01 makes the first frame already slightly dark. The assignment after
            // the loop forces full black when the last frame step overshoots fadeTime.
            for (float t = 0.01f; t <= fadeTime; t += Time.deltaTime)
            {
                fadeIMG.color = Color.Lerp(transparent, fullBlack, Mathf.Min(1, t / fadeTime));
                yield return null;
            }
            fadeIMG.color = fullBlack;
        
    }

    IEnumerator DeathFadeIn(){
        // FadeDeath is looked up again on each call.
        fadeIMG = GameObject.Find("FadeDeath").GetComponent<Image>();
        fadeIMG.color = fullBlack;
        float fadeTime = 0.2f;
            for (float t = 0.01f; t <= fadeTime; t += Time.deltaTime)
            {
                fadeIMG.color = Color.Lerp(fullBlack, transparent, Mathf.Min(1, t / fadeTime));
                yield return null;
            }
            fadeIMG.color = transparent;
    }

    public void DeathPieces()
    {
        if (pieces != null)
        {
            Vector2 vel = GetComponent<RalphController>().liveVelocity;
            pieces.SetActive(true);
            for(int i = 0; i < pieces.transform.childCount; i++){
                // Every child needs a Rigidbody2D; a velocity of (4, 2) gives each piece between
                // (3.6, 1.8) and (4.4, 2.2).
                pieces.transform.GetChild(i).GetComponent<Rigidbody2D>().velocity = vel * UnityEngine.Random.Range(0.9f, 1.1f);
            }
            
        }
    }

}
