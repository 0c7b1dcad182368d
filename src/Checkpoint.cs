/*
 * Handles respawn checkpoints. When an inactive checkpoint is entered by the Player-tagged object,
 * it marks the checkpoint as used in CarryoverInfo, plays a sound and starts its animation. The
 * animation raises a shared static event, which switches off every other checkpoint. When the
 * player dies, only the active checkpoint keeps itself alive across the next scene load. After
 * that load, it moves the player to its own position plus the offset and then destroys itself.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Collider2D))]
public class Checkpoint : MonoBehaviour
{
    [SerializeField] private Vector3 spawnOffset;
    public Sprite[] cpsprite;
    private Collider2D _collider;

    [SerializeField] private bool active = false;

    public static EventHandler eCheckpointActivated;
    /// <summary>
    /// The collider is looked up on first access and cached after that.
    /// </summary>
    public Collider2D Collider { get => this._collider == null ? (this._collider = GetComponent<Collider2D>()) : this._collider; set => this._collider = value; }

    /// <summary>
    /// The event is static, so every instance subscribes here and unsubscribes in OnDestroy;
    /// otherwise destroyed checkpoints would still receive it.
    /// </summary>
    private void Awake()
    {
        eCheckpointActivated += OnCheckpointActivated;
    }

    void Start()
    {
        PlayerDie.OnPlayerDie += OnPlayerDie;
    }

    private void OnLevelWasLoaded(int level)
    {
        if (active == true)
        {
            SpawnPlayer();
        }
    }

    public void TranslatePlayer()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            player.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, player.transform.position.z) + this.spawnOffset;
        }
    }

    public void SpawnPlayer()
    {
        TranslatePlayer();
        Destroy(this.gameObject);
    }

    public void OnCheckpointActivated(object sender, EventArgs e)
    {
        // The checkpoint that raised the event stays active.
        if (!ReferenceEquals(sender, this))
        {
            this.active = false;
        }
    }

    public void OnPlayerDie(object sender, EventArgs e)
    {
        if (active == true)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    public void CallOnCheckpointActivated()
    {
        eCheckpointActivated?.Invoke(this, null);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && !active) 
        {
            CarryoverInfo.Instance.checkpointUsed = true;
            Activate();
        }
    }

    public void Activate() 
    {
        if (this.active == true)
        {
            return;
        }

        // The coroutine sets active before its first yield, so the flag takes effect in the same
        // frame.
        StartCoroutine(anim());
        CarryoverInfo.Instance.audioManager.Play("Checkpoint");
    }

    private void OnDestroy()
    {
        eCheckpointActivated -= OnCheckpointActivated;
        PlayerDie.OnPlayerDie -= OnPlayerDie;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
    }

    IEnumerator anim()
    {
        GetComponent<Animator>().enabled = true;
        this.active = true;
        CallOnCheckpointActivated();
        yield return new WaitForSeconds(0.15f);
        // cpsprite needs at least two entries, because index 1 is the activated look.
        GetComponent<SpriteRenderer>().sprite = cpsprite[1];
    }


}
