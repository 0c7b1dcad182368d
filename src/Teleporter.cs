/*
 * Sends any collider entering the trigger to destination plus destinationOffset, unless its layer
 * is in solidLayer.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour
{
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	[SerializeField] private Transform destination;
	[SerializeField] private Vector2 destinationOffset;
	[SerializeField] private LayerMask solidLayer;

	private void OnTriggerEnter2D(Collider2D other)
	{
		// For layer 5 the bit is 1 << 5 = 32; an AND of zero with the mask means the layer is not
		// solid.
		if (((1 << other.gameObject.layer) & solidLayer.value) == 0) 
		{
			other.transform.position = destination.position + (Vector3)destinationOffset;
		}
	}
}
