using System;
using UnityEngine;

/// <summary>
/// Captures the part of the canvas under a frame as a texture, for the share moment.
/// </summary>
public static class SnapShot
{
    /// <summary>
    /// The texture has the frame's size in canvas units. Nothing is rendered here (the engine
    /// stand-in draws nothing), so it holds no picture.
    /// </summary>
    public static void TakeCanvasSnapshot(RectTransform frame, Action<Texture2D> callback)
    {
        Rect rect = frame.rect;
        Texture2D texture = new Texture2D((int)rect.width, (int)rect.height);

        callback(texture);
    }
}
