/*
 * Reveals a hidden debug panel on a gesture. On iOS or Android the gesture is exactly three
 * touches held stationary in the same frame; on Windows or macOS players and editors it is left
 * Control and D held together. Awake publishes the component through the static Instance. Once the
 * panel is active, Update stops checking.
 */
using UnityEngine;

public class DebugEnabler : MonoBehaviour
{
    public static DebugEnabler Instance;

    public GameObject DebugPanel;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if (this.DebugPanel.activeSelf == false)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.Android)
            {
                int stationaryTouchCount = 0;
                // Touches are counted only when more than two are down, and the panel opens only
                // when exactly three are stationary, so four still fingers do not open it.
                if (Input.touchCount > 2)
                {
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        if (Input.GetTouch(i).phase == TouchPhase.Stationary)
                        {
                            stationaryTouchCount++;
                        }
                    }
                }

                if (stationaryTouchCount == 3)
                {
                    this.DebugPanel.SetActive(true);
                }
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer
                || Application.platform == RuntimePlatform.WindowsEditor
                || Application.platform == RuntimePlatform.OSXPlayer
                || Application.platform == RuntimePlatform.OSXEditor)
            {
                if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.D))
                {
                    this.DebugPanel.SetActive(true);
                }
            }
        }
    }
}
