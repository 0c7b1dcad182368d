/*
 * Holds a platform's boost settings and a ready flag. GivePower starts a cooldown that clears
 * isReady, waits cooldown seconds and sets it again. Repeated calls overlap, and the first one to
 * finish sets isReady back to true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeedPlatform : MonoBehaviour
{
	public bool isReady = true;
    public bool overrideAngle;
	public int speedPlatformBoi = 30;
    public int angle;
	public float cooldown = 1f;
    public bool alsoResetJump;

	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public void GivePower()
	{
		StartCoroutine (Cooldown ());
	}

	IEnumerator Cooldown()
	{
		isReady = false;
		yield return new WaitForSeconds (cooldown);
		isReady = true;
	}
}
