using UnityEngine;

public class StickCarryoverToRalph : MonoBehaviour
{
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
        // Moves the CarryoverInfo singleton onto this object every frame.
        CarryoverInfo.Instance.transform.position = transform.position;		
	}
}
