/*
 * Makes an idle object swoop along a curved path when a collider tagged Player enters its trigger,
 * then settle again. OnTriggerEnter2D calls StartMovement only while idle. StartMovement picks a
 * random side, sets the start, control and end points and flips the sprite. Update then samples
 * the curve by elapsed time until it reaches the end. The isIdle flag gates both triggering and
 * Update, and is mirrored into the Animator whenever it changes, while the sound volume fades up
 * on start and down on arrival.
 */
using System;
using UnityEngine;

public class Bat : MonoBehaviour
{
	[SerializeField] private LayerMask solidLayer;

	private float startTime;
	private float currentTime;
	private float duration;
	
	private Vector2 startPos;
	private Vector2 targetPos;
	private Vector2 targetCurvePos;
	
	private bool isIdle;
	
	private void Start()
	{
		duration = 2f;
		isIdle = true;
		GetComponent<Animator>().SetBool("isIdle", isIdle);
	}

	private void Update()
	{
		if (!isIdle) 
		{
			
			// Normalised progress: with duration 2, one second after startTime gives 0.5.
			currentTime = (Time.time - startTime) / duration;

			Vector2 move;

			if (currentTime < 1f) 
			{
				move = Bezier (currentTime, startPos, targetCurvePos, targetPos);
			} 
			else 
			{
				// Snap exactly to the end point, since sampling stops before progress reaches 1.
				move = targetPos;
				isIdle = true;
				GetComponent<Animator>().SetBool("isIdle", isIdle);
				GetComponent<SpatialSoundManager>().FadeToVolume(0f, 0.2f, false);
			}

			transform.position = move;
		}
	}

	/// <summary>
	/// Quadratic Bezier by repeated lerp: with a=(0,0), b=(2,2), c=(4,0) and t=0.5, ab=(1,1) and
	/// bc=(3,1), so the result is (2,1).
	/// </summary>
	public Vector2 Bezier(float t, Vector2 a, Vector2 b, Vector2 c)
	{
		Vector2 ab = Vector2.Lerp (a, b, t);
		Vector2 bc = Vector2.Lerp (b, c, t);
		return Vector2.Lerp (ab, bc, t);
	}

	private void StartMovement()
	{

        isIdle = false;
		GetComponent<Animator>().SetBool("isIdle", isIdle);
		GetComponent<SpatialSoundManager>().FadeToVolume(1f, 0.2f, false);

        startTime = Time.time;
		startPos = transform.position;
		
		float randomDirection = UnityEngine.Random.Range(0f, 1f);
		Vector2 finalDestination;
		
		if (randomDirection < 0.5) 
		{
			// Positive x scale when heading left, negative when heading right, so the sprite faces
			// its travel direction.
			transform.localScale = new Vector3 (Mathf.Abs (transform.localScale.x), transform.localScale.y, transform.localScale.z);
			finalDestination = new Vector2 (UnityEngine.Random.Range (-10, -15), -4);
		} 
		else 
		{
			transform.localScale = new Vector3 (-Mathf.Abs (transform.localScale.x), transform.localScale.y, transform.localScale.z);
			finalDestination = new Vector2 (UnityEngine.Random.Range (10, 15), -4);
		}

		targetPos = startPos + finalDestination;
		// The control point lies partway along x (the offset divided by 1.5 to 2.5, e.g. 12 / 2 =
		// 6) and below the start, so the path dips before rising to its end.
		targetCurvePos = startPos + new Vector2 (finalDestination.x / UnityEngine.Random.Range (1.5f, 2.5f), UnityEngine.Random.Range (-5, -10));

		// Casts up to 8 units upward from half the sprite's scaled height above the target. On a
		// hit the target is raised by the hit distance; with no hit it is raised by a fixed 5.
		RaycastHit2D hit = Physics2D.Raycast (targetPos + new Vector2(0, GetComponent<SpriteRenderer> ().bounds.size.y * transform.localScale.y / 2f), Vector2.up, 8f, solidLayer);

		if (hit) 
		{
			if (hit.distance > 0) 
			{
				targetPos = targetPos + new Vector2 (0, hit.distance);
			} 
			else if (hit.distance < 0)
			{
				targetPos = targetPos - new Vector2 (0, hit.distance);
			}
		} 
		else 
		{
			targetPos = targetPos + new Vector2 (0, 5);
		}
	}
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player" && isIdle == true)
        {
            StartMovement();
        }
    }
}
