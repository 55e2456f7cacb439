/*
 * Captures the full screen as PNG bytes, exposed as screenshotPngData and ReturnValue.
 */
using System.Collections;
using UnityEngine;

namespace BackendService.Implementation
{
    public class ScreenshotTaker : Operation
    {
        public ScreenshotTaker()
        {
        }
        public byte[] screenshotPngData
        {
            get;
            private set;
        }

        public override object ReturnValue
        {
            get
            {
                return screenshotPngData;
            }
        }
        protected override IEnumerator MainRoutine()
        {
            // ReadPixels copies from the current render target, so the capture waits until this
            // frame's rendering has finished.
            yield return new WaitForEndOfFrame();
            var texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            try
            {
                CopyScreenToTexture(texture);
                // Encoding is put off one frame after the copy; the finally block destroys the
                // temporary texture whether or not encoding throws.
                yield return 0;
                screenshotPngData = texture.EncodeToPNG();
            }
            finally
            {
                Object.DestroyObject(texture);
            }

            FinalizeExecution(OperationState.Success);
        }

        private static void CopyScreenToTexture(Texture2D texture)
        {
            texture.ReadPixels(
                new Rect(0, 0, Screen.width, Screen.height),
                0, 0);
            texture.Apply();
        }
    }
}
