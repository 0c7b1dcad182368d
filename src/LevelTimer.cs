/*
 * A per-level stopwatch shown as minutes and seconds with tenths, plus a helper that runs a
 * coroutine and keeps its latest yielded value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Steps the wrapped enumerator itself and yields each value again, so Unity still waits on yielded
/// instructions while result holds the last one.
/// </summary>
public class CoroutineWithData
{
    public Coroutine coroutine { get; private set; }
    public object result;
    private IEnumerator target;
    public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
    {
        this.target = target;
        this.coroutine = owner.StartCoroutine(Run());
    }

    private IEnumerator Run()
    {
        while (target.MoveNext())
        {
            result = target.Current;
            yield return result;
        }
    }
}

public class LevelTimer : MonoBehaviour
{
    public Text text;
    public float theTime;
    public bool initiated;
    public bool paused;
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
        // Counts only while initiated. paused stops text updates, but time keeps accumulating.
        if (initiated)
        {
            theTime += Time.deltaTime * speed;
            hours = Mathf.Floor((theTime % 216000) / 3600).ToString("00");
            minutes = Mathf.Floor((theTime % 3600) / 60).ToString("00");
            seconds = (Mathf.Floor(theTime % 60 * 10) / 10).ToString("00.0");

            // The text is left alone while the overall timer runs. For example, 75.36 seconds
            // shows 01:15.3; beyond 3600 it shows "Too slow!" and timeString keeps its previous
            // value.
            if (text != null && CarryoverInfo.Instance.timerRef.initiated == false && paused == false)
            {
                if (theTime > 3600)
                {
                    text.text = "Too slow!";
                }
                else
                {
                    text.text = minutes + ":" + seconds;
                    timeString = text.text;
                }
            }
        }
    }

    /// <summary>
    /// Leaves initiated unchanged, so a running timer continues from 0.
    /// </summary>
    public void ResetTimer()
    {
        if (text != null)
        {
            text.text = "-";
        }
        theTime = 0;
    }
}
