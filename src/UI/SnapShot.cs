using System;
using System.Collections;
using Core.Utils;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Captures the canvas under a frame. Nothing is rendered here, so the picture is a blank
    /// texture of the frame's size, handed back on the next frame as a capture would be.
    /// </summary>
    public static class SnapShot
    {
        public static void TakeCanvasSnapshot(RectTransform frame, Action<Texture2D> onDone)
        {
            MonoSingleton<CoroutineHelper>.Instance.StartCoroutine(Capture(frame, onDone));
        }

        private static IEnumerator Capture(RectTransform frame, Action<Texture2D> onDone)
        {
            yield return null;
            onDone(new Texture2D((int)frame.rect.width, (int)frame.rect.height));
        }
    }
}
