using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace Core.Facebook
{
    /// <summary>
    /// The Facebook calls the game makes besides signing in.
    /// </summary>
    public static class FacebookHelper
    {
        public static bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        public static void GetAppRequests(FacebookDelegate<IGraphResult> callback, IDictionary<string, string> parameters = null)
        {
            FB.API("/me/apprequests", HttpMethod.GET, callback, parameters);
        }

        public static void DeleteAppRequests(string requestId)
        {
            FB.API("/" + requestId, HttpMethod.DELETE, null);
        }

        /// <summary>
        /// onFinished gets true when the invite was sent, false when it failed or was cancelled.
        /// </summary>
        public static void SendAppInvite(string appLinkUrl, string previewImageUrl, Action<bool> onFinished)
        {
            FB.Mobile.AppInvite(new Uri(appLinkUrl), new Uri(previewImageUrl), delegate (IAppInviteResult result)
            {
                onFinished(string.IsNullOrEmpty(result.Error) && !result.Cancelled);
            });
        }
    }
}
