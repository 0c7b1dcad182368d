using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static CarryoverInfo;

public class Cluster : MonoBehaviour
{
    /// <summary>
    /// The effects to be played on the creation of the cluster
    /// </summary>
    [SerializeField] private string soundOnCreate;
    /// <summary>
    /// The effects to be played on the destruction of the cluster
    /// </summary>
    [SerializeField] private string soundOnDestroy;

    private void Start()
    {
        Debug.Log("Start cluster");
        // Needs an AudioManager on the CarryoverInfo object.
        CarryoverInfo.Instance.GetComponent<AudioManager>().Play(soundOnCreate);
    }

    void Update()
    {
        
    }


    /// <summary>
    /// Destroys the cluster once cooldown seconds have passed.
    /// </summary>
    IEnumerator KeepAliveUntil(float cooldown)
    {
        yield return new WaitForSeconds(cooldown);
        Destroy(this.gameObject);
    }
}
