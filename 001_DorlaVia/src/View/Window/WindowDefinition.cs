/*
 * A ScriptableObject asset describing one window. It holds the ID, a Resources path that
 * WindowDetail.LoadWindow loads the prefab from, a preload setting (LoadAndDestroy by default),
 * and whether the closed window is hidden or deactivated.
 */
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window.Behaviour;
using UnityEngine;


namespace DorlaVia.View.Window
{
    [CreateAssetMenu(fileName = "WindowDefinition", menuName = "DorlaVia/Window/WindowDefinition")]
    public class WindowDefinition : ScriptableObject
    {
        public string            ID;
        public string            ResourcePath;
        public WindowPreloadSetting PreloadSetting = WindowPreloadSetting.LoadAndDestroy;
        
        public WindowHidingBehaviour PoolingBehaviour;
    }
}
