/*
 * Sets the normal cursor and confines it to the game window. Pressing the left, middle or right
 * mouse button swaps in a green, blue or yellow cursor, but only if the matching power is owned.
 * The normal cursor comes back 0.2 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CursorScript : MonoBehaviour {

	public Texture2D cursorNorm;
    public Texture2D cursorGreen;
    public Texture2D cursorBlue;
    public Texture2D cursorYellow;
    public CursorMode cursorMode = CursorMode.Auto;
	public Vector2 hotSpot = Vector2.zero;

    // Use this for initialization
    void Start () {
        Cursor.SetCursor(cursorNorm, hotSpot, cursorMode);
		Cursor.lockState = CursorLockMode.Confined;
	}
  
    void Update()
    {

        if (Input.GetMouseButtonDown(0) && CarryoverInfo.Instance.hasPushPower)
        {
            Cursor.SetCursor(cursorGreen, hotSpot, cursorMode);
            StartCoroutine(MouseClickChange());
        }
        if (Input.GetMouseButtonDown(2) && CarryoverInfo.Instance.hasCrystalPower)
        {
            Cursor.SetCursor(cursorBlue, hotSpot, cursorMode);
            StartCoroutine(MouseClickChange());
        }
        if (Input.GetMouseButtonDown(1) && CarryoverInfo.Instance.hasMagnetPower)
        {
            Cursor.SetCursor(cursorYellow, hotSpot, cursorMode);
            StartCoroutine(MouseClickChange());
        }
    }

    /// <summary>
    /// Each click starts its own coroutine. An earlier one can restore the normal cursor less than
    /// 0.2 seconds after a later click.
    /// </summary>
    IEnumerator MouseClickChange()
    {
        yield return new WaitForSeconds(0.2f);
        Cursor.SetCursor(cursorNorm, hotSpot, cursorMode);
    }

}
