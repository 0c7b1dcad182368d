// Engine stand-in: scenes, input, camera, debug output, the application and the cursor. The host
// presses keys and buttons and moves the pointer through the members marked "stand-in only".
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.SceneName(Engine.activeScene), buildIndex = Engine.activeScene };

        public static void LoadScene(string sceneName) => LoadScene(Index(sceneName));
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.SceneCount) { Debug.LogError("Scene " + sceneBuildIndex + " couldn't be loaded"); return; }
            Engine.pendingLoad = sceneBuildIndex;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(Index(sceneName));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.SceneCount) { Debug.LogError("Scene " + sceneBuildIndex + " couldn't be loaded"); return op; }
            Engine.asyncLoads.Add(new KeyValuePair<int, AsyncOperation>(sceneBuildIndex, op));
            return op;
        }

        static int Index(string sceneName)
        {
            int index = Engine.SceneIndex(sceneName);
            if (index < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return index;
        }
    }
}

namespace UnityEngine
{
    public enum KeyCode { Escape }

    public static class Input
    {
        static readonly HashSet<string> keysDown = new HashSet<string>();
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static float axisX, axisY;
        public static Vector3 mousePosition { get; set; }

        /// <summary>Stand-in only: the key counts as pressed during the next frame.</summary>
        public static void PressKey(string key) => keysDown.Add(key.ToLowerInvariant());
        /// <summary>Stand-in only: presses or releases a mouse button for the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !held[button]) down[button] = true;
            if (!pressed && held[button]) up[button] = true;
            held[button] = pressed;
        }
        /// <summary>Stand-in only: the pointer's movement for the next frame ("Mouse X"/"Mouse Y").</summary>
        public static void MoveMouse(float x, float y) { axisX = x; axisY = y; }

        /// <summary>
        /// Any key name is accepted here, case-insensitively, and a name that is not known simply
        /// gives false; Unity throws an ArgumentException for a key name it doesn't know.
        /// </summary>
        public static bool GetKeyDown(string name) => keysDown.Contains(name.ToLowerInvariant());
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString());
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        /// <summary>
        /// Any axis other than the two mouse axes gives 0 here, whereas Unity throws for an axis
        /// that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? axisX : axisName == "Mouse Y" ? axisY : 0f;

        internal static void EndFrame()
        {
            keysDown.Clear();
            Array.Clear(down, 0, 3);
            Array.Clear(up, 0, 3);
            axisX = axisY = 0;
        }
        internal static void ResetAll()
        {
            EndFrame();
            Array.Clear(held, 0, 3);
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        float Aspect => (float)Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        /// <summary>
        /// This stub maps points as an orthographic camera that never turns, ignoring its rotation;
        /// Unity uses the camera's whole transform and projection.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - 0.5f) * 2f * orthographicSize * Aspect,
                p.y + (position.y - 0.5f) * 2f * orthographicSize, p.z + position.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) / (2f * orthographicSize * Aspect) + 0.5f,
                (position.y - p.y) / (2f * orthographicSize) + 0.5f, position.z - p.z);
        }
    }

    public static class Debug
    {
        /// <summary>Stand-in only: when false, Log prints nothing (errors still print).</summary>
        public static bool printLogs = true;
        public static void Log(object message) { if (printLogs) Console.WriteLine(message); }
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        /// <summary>
        /// DrawRay, like the Gizmos methods below, draws nothing in this stub, unlike Unity, which
        /// draws the lines in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Application
    {
        /// <summary>Settable here; by default a folder "Data" beside the program.</summary>
        public static string dataPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        public static void Quit() => Engine.QuitRequested = true;
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        /// <summary>
        /// Only the texture is kept; the hotspot and cursor mode are ignored.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { current = texture; }
        /// <summary>Stand-in only: the texture last set.</summary>
        public static Texture2D current { get; private set; }
    }
}
