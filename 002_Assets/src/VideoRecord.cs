/*
 * A debug screen-capture component. K adds a fresh copy to the object named Main Camera and
 * removes this one, because Unity sends OnPostRender only to scripts on a camera's object. J arms
 * a capture. After the next render, the screen is read, encoded as PNG and written to
 * Screens/SavedScreen.png under the data path, overwriting any earlier file, while message reports
 * progress.
 */
using System.IO;
using UnityEngine;

public class VideoRecord : MonoBehaviour
{

    public string message;
    bool grab;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            GameObject camera = GameObject.Find("Main Camera");
            camera.gameObject.AddComponent<VideoRecord>();
            message = "Added";
            Destroy(this);
        }
        if (Input.GetKeyDown(KeyCode.J))
        {
            grab = true;
            message = "Pressed";
        }
    }

    void OnPostRender()
    {
        if (grab)
        {
            Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
            screenShot.Apply();

            byte[] bytes = screenShot.EncodeToPNG();

            Destroy(screenShot);

            // Clearing the flag limits J to one capture per key press.
            grab = false;

            File.WriteAllBytes(Application.dataPath + "/Screens/SavedScreen.png", bytes);

            message = "Saved";
        }
    }
}
