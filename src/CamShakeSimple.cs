using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes Ralph's camera briefly on a hard landing, harder for a larger amount, and puts it back
/// where it was.
/// </summary>
public class CamShakeSimple : MonoBehaviour
{
    public float shakeTime = 0.25f;
    public float shakePerAmount = 0.02f;
    bool shaking;

    public void DoShake(float amount)
    {
        if (!shaking)
        {
            StartCoroutine(Shake(amount));
        }
    }

    IEnumerator Shake(float amount)
    {
        shaking = true;
        Transform cam = GetComponent<RalphController>().camInst.transform.Find("Main Camera");
        Vector3 startPosition = cam.localPosition;
        for (float t = 0; t < shakeTime; t += Time.deltaTime)
        {
            // The shake dies down over shakeTime.
            float strength = amount * shakePerAmount * (1 - t / shakeTime);
            cam.localPosition = startPosition + new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0);
            yield return null;
        }
        cam.localPosition = startPosition;
        shaking = false;
    }
}
