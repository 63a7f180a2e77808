using DorlaVia.EditorUtils.EditorAttributes;
using System;
using System.Reflection;
using UnityEngine;

namespace Assets.Scripts.Core
{
  // Hold a specific view of the game no matter the aspect ratio of the device

  [RequireComponent(typeof(Camera))]
  public class CameraRetainAspect : MonoBehaviour
  {

    [DisableInInspector]
    public float TargetAspect;               // Specify the target aspect ratio

    // Initialize just the target resolutions in the inspector which needs to be viewed
    public int TargetWidth = 1280;           // Specify the target Width
    public int TargetHeight = 720;           // Specify the target Height
    public float BaseOrthographicSize = 3.6f;   // Ortho size initially set in the editor

    void Awake()
    {
      // For example, 1280 / 720 gives about 1.78.
      TargetAspect = (float)(TargetWidth) / (float)(TargetHeight);   // Calculate target aspect ratio
      ResetAspect();
    }

    [ShowAsButton]
    public void ResetAspect()
    {
      float windowAspect = (float)Screen.width / (float)Screen.height;      // Determine current screen resolution


      Camera camera = GetComponent<Camera>();

      // Scale width of the camera view if aspect ratio is greater than base
      if (windowAspect > TargetAspect)
      {
        // Wider screens keep the base height and show extra width at the sides.
        camera.orthographicSize = BaseOrthographicSize;
      }

      // Scale height of the camera view for lesser aspect ratio than base
      else
      {
        // Narrower screens enlarge the view so the target width stays visible. For example, 4:3
        // (1.33) gives 3.6 × 1.78 / 1.33 = 4.8.
        camera.orthographicSize = BaseOrthographicSize * TargetAspect / windowAspect;
      }

    }

    public static Vector2 GetMainGameViewSize()
    {
      // Reflects into the editor's game view, so this resolves only where the UnityEditor assembly
      // is loaded.
      Type T = Type.GetType("UnityEditor.GameView,UnityEditor");
      MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", BindingFlags.NonPublic | BindingFlags.Static);
      System.Object Res = GetSizeOfMainGameView.Invoke(null, null);
      return (Vector2)Res;
    }



  }
}
