/*
 * Selections of which canvases or objects an action covers: none, all, only the included ones, or
 * all but the excluded ones.
 */
using DorlaVia.View.Screen.CGBStateSystem;
using DorlaVia.View.Window.Animation;
using UnityEngine ;
using strange.extensions.mediation.impl;

namespace DorlaVia.View {
    public enum CanvasSelection { None, All, Included, Excluded }
    public enum DisableObjectSelection { None, All, AllExceptCanvases, Included, Excluded }
}
