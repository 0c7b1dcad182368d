using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Reaching this scene marks the game as won and saves it immediately on load.
/// </summary>
public class WinGame : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        CarryoverInfo.Instance.currentLevel = 1;
        // Unlocks every level by setting the furthest reached level to the maximum.
        CarryoverInfo.Instance.furthestLevel = CarryoverInfo.Instance.maxLevel;
        CarryoverInfo.Instance.wonGame = true;
        CarryoverInfo.Instance.SaveEverything();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
