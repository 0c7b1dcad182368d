/*
 * Marks the current level's secret as found the first time a Player-tagged collider enters, then
 * plays a reveal, and hasTriggered stops any repeat. FadeOut enables the sign's Animator, saves,
 * and asks CheckSecretFound to show its sign. After 1.9 seconds it shows the shared secret text in
 * full white and turns on the optional light. It then waits 2 seconds and fades the text to
 * transparent over fadeOutTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SecretTrigger : MonoBehaviour
{
    public bool hasTriggered;
    public GameObject sign;
    public GameObject secretLight;
    private Color originalColor;
    private Color transWhite;

	void Start()
	{
		originalColor = new Color (1f, 1f, 1f, 1f);
		transWhite = new Color (1f, 1f, 1f, 0f);
	}

	// Update is called once per frame
	void Update()
	{

	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && hasTriggered == false)
        {
            CarryoverInfo.Instance.levelDataList[CarryoverInfo.Instance.currentLevel].foundSecret = true;
            hasTriggered = true;
            DisplayText();
        }
    }

    public void DisplayText()
    {
        StartCoroutine(FadeOut());
    }

    public void PlayAnimation()
    {
        
    }

    IEnumerator FadeOut()
    {
        sign.GetComponent<Animator>().enabled = true;

        CarryoverInfo.Instance.SaveEverything();
        // Expects an object named Scripts that carries a CheckSecretFound component.
        GameObject.Find("Scripts").GetComponent<CheckSecretFound>().DisplaySecretSign();
        yield return new WaitForSeconds(1.9f);

		float fadeOutTime = 1f;
  
        Text theText = CarryoverInfo.Instance.secretDisplayInst;

		theText.color = originalColor ; 

        if (secretLight != null)
        {
            secretLight.SetActive(true);
        }

        yield return new WaitForSeconds(2f);

		// Steps by real frame time; the assignment after the loop ensures full transparency, since
		// t can stop short of fadeOutTime.
		for (float t = 0.01f; t <= fadeOutTime; t += Time.deltaTime)
		{

			theText.color = Color.Lerp(originalColor, transWhite, Mathf.Min(1, t / fadeOutTime ));
			yield return null;
		}
        theText.color = transWhite;
    }
}
