/*
 * startShoot runs a coroutine that waits for the end of the frame, renders the given camera into a
 * 240x135 render texture, reads it to an RGB24 texture and writes it as PNG to persistentDataPath
 * plus the given name, replacing any file there.
 */
using System.Collections;
using UnityEngine;
using System.IO;

public class ScreenShot : MonoBehaviour
{
    public Camera camera;
    private Texture2D texture;
	// Use this for initialization
	void Start () {
	
	}
    public void startShoot(string name)
    {
        StartCoroutine(CaptureCamera(name));
    }

    IEnumerator CaptureCamera(string name)
    {
        yield return new WaitForEndOfFrame();
        Rect rec = new Rect(0,0,240,135); 
        RenderTexture rt = new RenderTexture((int)rec.width, (int)rec.height, 0); 
        camera.targetTexture = rt; 
        camera.Render(); 
        RenderTexture.active = rt; 
        Texture2D screenShot = new Texture2D((int)rec.width, (int)rec.height, TextureFormat.RGB24, false); 
        // ReadPixels reads from RenderTexture.active, so it must be set first; clearing
        // targetTexture and active afterwards lets the camera draw to the screen again.
        screenShot.ReadPixels(rec, 0, 0);
        screenShot.Apply(); 
        camera.targetTexture = null; 
        RenderTexture.active = null;
        Destroy(rt); 
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        string filename = @Application.persistentDataPath + "/" + name;
        System.IO.File.WriteAllBytes(filename, bytes);
    }
}
