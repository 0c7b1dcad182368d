/*
 * Ends the Level1 intro the first time a Player-tagged object enters. It clears that player's
 * level1PrePushPower, hides the W hint, zeroes the timers, plays both bar animations and then
 * starts timing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemoveBars : MonoBehaviour
{
    public Animation bot;
    public Animation top;
    bool doOnce;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // doOnce ensures the intro ends only once.
        if (collision.gameObject.tag == "Player"&&!doOnce)
        {
            
            collision.gameObject.GetComponent<RalphController>().level1PrePushPower = false;
            GameObject.Find("WText").GetComponent<Text>().enabled = false;

            CarryoverInfo.Instance.levelTimerInst.ResetTimer();
            CarryoverInfo.Instance.timerRef.ResetTimer();
            CarryoverInfo.Instance.theTimeStartGame = 0;

            doOnce = true;
            bot.Play();
            top.Play();

            startTimers();
        }
    }

    public void startTimers()
    {
        // The overall run timer starts only when the level was not opened from scene select. The
        // level timer is reset and started in every case.
        if(!CarryoverInfo.Instance.fromSceneSelect)
        {
            CarryoverInfo.Instance.timerRef.initiated = true;
            CarryoverInfo.Instance.startTimer = true;
        }
        CarryoverInfo.Instance.levelTimerInst.ResetTimer();

        CarryoverInfo.Instance.levelTimerInst.initiated = true;
    }
}
