/*
 * Serializable holder of expression sprites plus a settable canChange flag.
 */
using UnityEngine;

[System.Serializable]
public class Faces
{
    public Sprite standard, sad, happy, sleepy, dying, drowning, powerup, lowSpeed, midSpeed, highSpeed;
    public bool canChange { get; set; }
}
