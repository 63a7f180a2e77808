/*
 * ScriptableObject holding optional PlayFab title IDs for Android, WebGL and iOS, each in a debug
 * and a release variant; every Override flag pairs with the title ID field that follows it.
 */
using PlayFab;
using UnityEngine;
using DorlaVia.EditorUtils.EditorAttributes;

namespace DorlaVia.Server.Playfab
{
    public class PlayfabSettingsPlatformOverride : ScriptableObject
    {
        public bool OverrideAndroidDebug;
        /// <summary>
        /// The attribute names its flag by string, so renaming a flag field requires changing this
        /// argument too.
        /// </summary>
        [ConditionalHide("OverrideAndroidDebug")]
        public string  AndroidDebugTitleId;

        public bool OverrideAndroidRelease;
        [ConditionalHide("OverrideAndroidRelease")]
        public string  AndroidReleaseTitleId;
        
        public bool OverrideWebGLDebug;
        [ConditionalHide("OverrideWebGLDebug")]
        public string  WebGLDebugTitleId;
        
        public bool OverrideWebGLRelease;
        [ConditionalHide("OverrideWebGLRelease")]
        public string  WebGLReleaseTitleId;
        
        public bool OverrideIOSDebug;
        [ConditionalHide("OverrideIOSDebug")]
        public string  IOSDebugTitleId;

        public bool OverrideIOSRelease;
        [ConditionalHide("OverrideIOSRelease")]
        public string  IOSReleaseTitleId;
    }
}
