/*
 * Screen preload policies and when preloading runs, where Never is an alias of Disabled, plus what
 * happens to an occluded screen.
 */
namespace DorlaVia.View.Screen
{

    public enum ScreenPreloadType { UnloadOnExit, Preload, StoreOnFirstLoad }

    public enum ScreensPreloadTime { Disabled, OnAwake, OnStart, OnFirstScreenChange, Manual, InLoadingCoroutine, Never = Disabled }

    public enum ScreenOcclusionMode { NoAction, Hide }
}
