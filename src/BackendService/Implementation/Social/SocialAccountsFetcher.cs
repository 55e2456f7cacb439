/*
 * Fetches the user's info with the logged-in username and password, then reads the same response
 * three times: as a Twitter, a Facebook and an Instagram account. SocialAccount holds fields for
 * every network, so one reply can fill all three. Each property keeps its account only when that
 * account reports being signed in to its network. Otherwise the property is null, so callers test
 * the properties for null to see which networks are linked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BackendService.Implementation.Social.Facebook;
using BackendService.Implementation.Social.Instagram;
using BackendService.Implementation.Social.Twitter;


namespace BackendService.Implementation.Social
{
    public class SocialAccountsFetcher : Operation
    {
        public SocialAccountsFetcher()
        {
        }

        #region IOperation

        protected override IEnumerator MainRoutine()
        {
            Web.HttpRequestExecutor req = new Web.HttpRequestExecutor(SocialHelper.GetUserInfoUrl,
                new Dictionary<string, string>
                {
                    {"Username", (string)Server.ServerSingleton.CurrentUserInfo.Username},
                    {"Password", Server.ServerSingleton.logInPassword}
                });

            yield return req.Execute();
            if (req.IsFailed)
            {
                FinalizeExecution(OperationState.Fail, new Exception(req.Error));
                yield break;
            }

            // An account that is not signed in is replaced by null rather than kept as an empty
            // object.
            FetchedTwitterAccount = TwitterAccount.FromJsonObject(req.Response);
            if (!FetchedTwitterAccount.IsSignedInToSocial)
            {
                FetchedTwitterAccount = null;
            }

            FetchedFacebookAccount = FacebookAccount.FromJsonObject(req.Response);
            if (!FetchedFacebookAccount.IsSignedInToSocial)
            {
                FetchedFacebookAccount = null;
            }

            FetchedInstagramAccount = InstagramAccount.FromJsonObject(req.Response);
            if (!FetchedInstagramAccount.IsSignedInToSocial)
            {
                FetchedInstagramAccount = null;
            }

            FinalizeExecution(OperationState.Success);
        }

        #endregion

        #region Data

        public TwitterAccount FetchedTwitterAccount { get; private set; }
        public InstagramAccount FetchedInstagramAccount { get; private set; }
        public FacebookAccount FetchedFacebookAccount { get; private set; }

        #endregion
    }
}
