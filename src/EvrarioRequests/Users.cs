/*
 * Builds user requests for the backend. The options classes fill named args, and Queue turns a
 * method and endpoint into a Request, copies the non-null args into it, and passes it to
 * SpillzServer's QueueRequest with the options' group id and cache timeout. The callbacks are
 * passed through unchanged.
 */
using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
    public static class Users
    {
        public class FBAuthOptions : BaseOptions
        {
            public FBAuthOptions(string authPlayerId, string fbUserId, string fbBusinessToken, string fbAccessToken, string installId, string languageCode, string gameId, string gameEditionId, string gameEditionVersion)
            {
                // Every arg is set even when null, and UpdateArgs later drops the null ones, so
                // the request carries only the values given.
                m_args["auth_player_id"] = authPlayerId;
                m_args["fb_user_id"] = fbUserId;
                m_args["fb_business_token"] = fbBusinessToken;
                m_args["fb_access_token"] = fbAccessToken;
                m_args["install_id"] = installId;
                m_args["language_code"] = languageCode;
                m_args["game_id"] = gameId;
                m_args["game_edition_id"] = gameEditionId;
                m_args["game_edition_version"] = gameEditionVersion;
            }
        }

        public class UpdateOptions : BaseOptions
        {
            public UpdateOptions(string email, string fbAccessToken, string fbBusinessToken, string name, string fbUserId, string avatarUrl)
            {
                // Fields passed as null are left out of the PUT args, so only the given fields are
                // sent.
                m_args["email"] = email;
                m_args["fb_access_token"] = fbAccessToken;
                m_args["fb_business_token"] = fbBusinessToken;
                m_args["name"] = name;
                m_args["fb_user_id"] = fbUserId;
                m_args["avatar_url"] = avatarUrl;
            }
        }

        /// <summary>Answers with the player linked to the social account, or error code 401 when none is.</summary>
        public static void FacebookaAuthenticate(FBAuthOptions options, Action<Hashtable> onError, Action<ResponseObjectHandler> onSuccess, Action<ResponseObjectHandler> onCache)
        {
            Queue("POST", "/users/authenticate/facebook", options, onError, onSuccess, onCache);
        }

        public static void UpdateUser(UpdateOptions options, Action<Hashtable> onError, Action<ResponseObjectHandler> onSuccess, Action<ResponseObjectHandler> onCache)
        {
            Queue("PUT", "/users", options, onError, onSuccess, onCache);
        }

        private static void Queue(string method, string endpoint, BaseOptions options, Action<Hashtable> onError, Action<ResponseObjectHandler> onSuccess, Action<ResponseObjectHandler> onCache)
        {
            // Only the method and endpoint are set, so the cache, only-cache and retry flags stay
            // off for these requests.
            Request request = new Request { method = method, endpoint = endpoint };
            options.UpdateArgs(request.requestData.args);
            SpillzServer.Instance.QueueRequest(request, options.requestGroupId, onError, onSuccess, onCache, options.cacheTimeOut);
        }
    }
}
