/*
 * Posts text, and optionally image bytes, to the backend share endpoint. The post uses the current
 * user's name and the password the caller supplies. The operation fails with the request's error
 * text, or else finalizes with Success.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using SimpleJsonLibrary;


namespace BackendService.Implementation.Social
{
    public class SocialSharer : Operation
    {
        #region Constructor
		private readonly string text;
		private readonly byte [] image;
        private readonly string password;

        public SocialSharer(string password, string text, byte[] image = null)
        {
            this.text = text;
            this.image = image;
            this.password = password;
		}
        #endregion

		#region IOperation
		protected override IEnumerator MainRoutine()
		{
			Web.HttpRequestExecutor shareRequest = new Web.HttpRequestExecutor(SocialHelper.ShareUrl, new Dictionary<string, string>
            {
                { "Text", text },
                { "Username", (string)SingletonBehaviour<Server, ServerAPI>.Singleton.CurrentUserInfo.Username },
                { "Password", password }
            });
			// Without an image, the request carries only the text fields. With one, the bytes are
			// attached as binary under the name Image.
			if (image != null)
			{
				shareRequest.AttachBinary("Image", image);
			}

			yield return shareRequest.Execute();

			if (shareRequest.IsFailed)
			{
				FinalizeExecution(OperationState.Fail, new System.Exception(shareRequest.Error));
				yield break;
			}

			FinalizeExecution(OperationState.Success);
		}
        #endregion
	}
}
