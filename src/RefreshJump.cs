/*
 * A pickup that is available while isReady is true. GivePower clears isReady, fades the sprite to
 * 30% alpha for cooldown seconds, then restores full color and readiness.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RefreshJump : MonoBehaviour
{
    SpriteRenderer render;
    Color trans;
    Color normal;

    /// <summary>
    /// RalphController takes the shard only while this is true.
    /// </summary>
    public bool isReady;
    public float cooldown = 3;
    // Start is called before the first frame update
    void Start()
    {
        render = GetComponent<SpriteRenderer>();
        normal = new Color(1f, 1f, 1f, 1f);
        trans = new Color(1f, 1f, 1f, 0.3f);


    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void GivePower()
    {
        StartCoroutine(Cooldown());
    }

    IEnumerator Cooldown()
    {
        isReady = false;
        Debug.Log("NedKøling");
        render.color = trans;
        yield return new WaitForSeconds(cooldown);
        render.color = normal;
        Debug.Log("NedKøling Done");
        isReady = true;
    }
}
