/*
 * When an object named exactly Robo1 enters this trigger, calls RalphFace with the dying sprite
 * and hides RalphAnimSprite.
 */
using UnityEngine;

public class OpeningRalph : MonoBehaviour
{
    public GameObject RalphAnimSprite;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.name == "Robo1")
        {
            Debug.Log("StartTriggerActivate");
            // Looked up by name each time, so the scene needs an object called Ralph with a
            // RalphController.
            RalphController ralph = GameObject.Find("Ralph").GetComponent<RalphController>();
            ralph.RalphFace(ralph.ralphFace.dying, 10f, false);
            RemoveSprite();
        }
    }

    public void RemoveSprite()
    {
        RalphAnimSprite.SetActive(false);
    }
}
