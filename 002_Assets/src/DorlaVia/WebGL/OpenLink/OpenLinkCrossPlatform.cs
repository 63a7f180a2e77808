using UnityEngine;

namespace DorlaVia.WebGL.OpenLink
{
    /// <summary>
    /// This class opens a link on the system's browser.
    /// </summary>
    public class OpenLinkCrossPlatform : MonoBehaviour
    {
        public string Link;
        
        public void OpenLink()
        {
            // Uses the Link set in the inspector, so a UI button can call this without arguments.
            OpenLink(Link);
        }

        public static void OpenLink(string url)
        {
            OpenWindow(url);
        }
        
        private static void OpenWindow(string url)
        {
            // Application.OpenURL hands the URL to the platform's default handler, usually the
            // system browser.
            Application.OpenURL(url);
        }
    }
}
