/*
 * Escape toggles between paused, which shows canvasItem and freezes time, and running, which hides
 * it and restores normal time.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    [SerializeField]
    private GameObject canvasItem;
    private bool isPaused;

    public void PauseGame()
    {
        isPaused = true;
        canvasItem.SetActive(true);
        // Update still runs at timeScale 0, so Escape can unpause, while scaled time and physics
        // stop.
        Time.timeScale = 0;
    }

    public void StartGame()
    {
        isPaused = false;
        canvasItem.SetActive(false);
        Time.timeScale = 1;
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(!isPaused)
            {
                PauseGame();
            }
			else
			{
                StartGame();
            }
        }
    }
}
