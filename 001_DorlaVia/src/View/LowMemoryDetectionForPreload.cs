/*
 * Subscribes to Unity's low-memory callback in Awake. When the callback fires, it logs a warning,
 * switches off user preloading in both the window and screen managers, and asks Unity to unload
 * unused assets.
 */
using UnityEngine;
using DorlaVia.View.Window;
using DorlaVia.View.Screen;

namespace DorlaVia.View
{
    // added while having issues crashes in devices with low memory
    public class LowMemoryDetectionForPreload : MonoBehaviour
    {
        void Awake()
        {
            Application.lowMemory += OnLowMemory;
        }

        void OnLowMemory()
        {
            Debug.LogWarning("Low memory detected! Setting preloads to false.");
            WindowManager.PreloadUserTurnedOn = false;
            ScreenManager.PreloadUserTurnedOn = false;
            Resources.UnloadUnusedAssets();
        }
    }
}
