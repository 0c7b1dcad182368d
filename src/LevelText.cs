/*
 * Shows a "Level N" caption built from the current level number, then fades it to transparent
 * white.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelText : MonoBehaviour
{
    public float fadeOutTime;
    public Text theText;
    Color transWhite;
    Color originalColor;

    public void FadeOut()
    {
        StartCoroutine(FadeOutRoutine());
    }

    public void ShowText()
    {
        theText.color = originalColor;
    }

    IEnumerator FadeOutRoutine()
    {
        yield return new WaitForSeconds(0.5f);
        theText.text = "Level " + CarryoverInfo.Instance.currentLevel;
        ShowText();
        yield return new WaitForSeconds(1);
        // The blend factor is capped at 1 and reaches full transparency as t nears fadeOutTime.
        // The line after the loop sets the final colour in case the last step fell short.
        for (float t = 0.01f; t <= fadeOutTime; t += Time.deltaTime)
        {
            theText.color = Color.Lerp(originalColor, transWhite, Mathf.Min(1, t / fadeOutTime));
            yield return null;
        }
        theText.color = transWhite;

    }

    private void Awake()
    {
        // Awake runs before Start, so this keeps the Text's own colour before Start hides it with
        // Color.clear.
        originalColor = theText.color;
    }
    void Start()
    {
        theText.color = Color.clear;
        transWhite = new Color(1, 1, 1, 0);
    }

    // Update is called once per frame
    void Update()
    {



    }
}
