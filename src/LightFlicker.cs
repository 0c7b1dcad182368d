/*
 * Makes a sprite or UI image flicker by fading its alpha back and forth, endlessly, between values
 * near its starting alpha and near fadeToAlpha. Start reads the starting colour from an Image when
 * isUI is set, otherwise from a SpriteRenderer, and launches FadeColorTo. Each run of FadeColorTo
 * eases currentColor toward a target, then starts the next run with a new target and rate. Update
 * copies currentColor into a child particle system's colour over lifetime, so any dust follows the
 * light.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LightFlicker : MonoBehaviour
{
	public float speed = 1f;
	public float fadeToAlpha = 0.5f;
    public bool isUI;

	private Color startColor;
	private float startAlpha;
	private Color currentColor;
	private float alpha;
	private SpriteRenderer sr;
	private Image img;
	private Color randomColor;
	private ParticleSystem dustParticles;

	// Use this for initialization
	void Start ()
	{
        dustParticles = GetComponentInChildren<ParticleSystem>();

        if (isUI == true)
        {
            img = GetComponent<Image>();
            startColor = img.color;
        }
        else
        {
            sr = GetComponent<SpriteRenderer>();
            startColor = sr.color;
        }

        currentColor = startColor;

		startAlpha = startColor.a;
		alpha = startColor.a;

		// The target alpha jitters by up to 0.05 around fadeToAlpha and is kept within 0 to 1.
		float rand = Mathf.Clamp (Random.Range (fadeToAlpha - 0.05f, fadeToAlpha + 0.05f), 0f, 1f);

		randomColor = new Color (startColor.r, startColor.g, startColor.b, rand);
		// Used as a lerp rate per second rather than a duration, so larger values fade faster.
		float fadeTime = Random.Range (1.8f, 3f);

		StartCoroutine (FadeColorTo (randomColor, fadeTime));
	}

	// Update is called once per frame
	void Update ()
	{
        if (dustParticles != null)
        {
            ParticleSystem.ColorOverLifetimeModule colorOverLifetime = dustParticles.colorOverLifetime;
            colorOverLifetime.color = currentColor;
        }
	}

	IEnumerator FadeColorTo(Color destinationColor, float fadeSpeed)
	{
		while (Mathf.Abs (currentColor.a - destinationColor.a) > 0.02f)
		{
            // Moves a fraction of the remaining gap each frame, so the fade eases out; the loop
            // exits within 0.02 because this easing only slowly closes the last of the gap.
            currentColor = Color.Lerp(currentColor, destinationColor, fadeSpeed * Time.deltaTime);
            if (isUI == true)
            {
                img.color = currentColor;
            }
            else
            {
                sr.color = currentColor;
            }

            yield return null;
		}

		float randomAlpha;

		// The end just reached decides the next target: an alpha of 0.5 or less counts as the
		// faded end, so the next fade heads back near startAlpha.
		if (destinationColor.a <= 0.5f) 
		{
			randomAlpha = Mathf.Clamp (Random.Range (startAlpha - 0.05f, startAlpha + 0.05f), 0f, 1f);
		} 
		else 
		{
			randomAlpha = Mathf.Clamp (Random.Range (fadeToAlpha - 0.05f, fadeToAlpha + 0.05f), 0f, 1f);
		}

		randomColor = new Color (startColor.r, startColor.g, startColor.b, randomAlpha);
		float newSpeed = Random.Range (1.8f, 3f);

		StartCoroutine (FadeColorTo (randomColor, newSpeed));
	}
}
