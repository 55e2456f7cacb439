/*
 * Downloads an image from a URL with Unity's WWW inside the operation's coroutine and exposes it
 * as a Texture2D through Image and ReturnValue; a request error fails the operation with the error
 * text.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BackendService.Implementation
{
    public class ImageReceiver : Operation
    {
        private string imageUrl;

        public ImageReceiver(string imageUrl)
        {
            this.imageUrl = imageUrl;
        }

        public Texture2D Image { get; set; }

        public override object ReturnValue
        {
            get
            {
                return Image;
            }
        }
        protected override IEnumerator MainRoutine()
        {
            using (var request = new WWW(imageUrl))
            {
                yield return request;
                if (!String.IsNullOrEmpty(request.error))
                {
                    FinalizeExecution(OperationState.Fail, new Exception(request.error));
                    yield break;
                }
                // textureNonReadable keeps no CPU-side copy of the pixels, so this texture cannot
                // be read back with GetPixels.
                Image = request.textureNonReadable;
                FinalizeExecution(OperationState.Success);
            }
        }
    }
}
