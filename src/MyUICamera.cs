/*
 * Adjusts the camera for a 1920x1080 design: on screens taller than 16:9 the aspect is multiplied
 * by the scaled height over 1080, otherwise it stays.
 */
using System;
using UnityEngine;

public class MyUICamera : MonoBehaviour
{
    void Start()
    {
        int DefaultWidth = 1920;
        int DefaultHeight = 1080;
        int height;
        if ((Convert.ToSingle(Screen.height) / Screen.width) > (Convert.ToSingle(DefaultHeight) / DefaultWidth))
        {
            // Example: a 1080x1080 screen (ratio 1 > 0.5625) gives height 1920/1080*1080 = 1920,
            // so the aspect is multiplied by about 1.778.
            height = Mathf.RoundToInt((float)DefaultWidth / Screen.width * Screen.height);
        }
        else
        {
            height = DefaultHeight;
        }
        Camera _camera = GetComponent<Camera>();
        float apt = height / 1080f;
        _camera.aspect *= apt;
        Debug.Log("分辨率:" + DefaultHeight + "  " + DefaultWidth);
    }
}
