using UnityEngine;

public class StopAnimation : MonoBehaviour
{
    Animator animatoren;
    AnimationEvent freezeanim;
    // Use this for initialization
    void Start ()
    {
        animatoren = GetComponent<Animator>();
    }

    /// <summary>
    /// animatoren is only set in Start, so this needs Start to have run.
    /// </summary>
    void FreezeAnimation()
    {
        animatoren.enabled = false;
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
