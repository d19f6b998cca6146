// Stands in for the Facebook SDK for Unity (Facebook.Unity): sign-in succeeds only for FB.TestUser.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod
    {
        GET,
        DELETE
    }

    public interface IResult
    {
        IDictionary ResultDictionary { get; }
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppInviteResult : IResult
    {
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    internal class Result : ILoginResult, IGraphResult, IAppInviteResult
    {
        public IDictionary ResultDictionary { get; set; }
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        public static class Mobile
        {
            /// <summary>
            /// Unlike the SDK, this shows no dialog and sends nothing. The URLs are ignored, and
            /// the result is cancelled exactly when nobody is logged in.
            /// </summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                Result result = new Result { ResultDictionary = new Hashtable(), Cancelled = !IsLoggedIn };
                Debug.Log("[Facebook] app invite " + (result.Cancelled ? "cancelled" : "sent"));
                callback(result);
            }
        }

        /// <summary>The Facebook user id a login signs in as; none means the person cancels.</summary>
        public static string TestUser { get; set; }

        /// <summary>Graph requests whose query starts with this answer with an error; none when null.</summary>
        public static string FailingQuery { get; set; }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// The SDK calls onInitComplete once initialisation finishes asynchronously; this stub
        /// marks itself initialised and calls it at once, and it never calls onHideUnity.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete();
        }

        /// <summary>A new launch of the app: the SDK is not initialised and nobody is logged in.</summary>
        public static void Relaunch()
        {
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Empty here, whereas the SDK logs an app activation event to Facebook.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Unlike the SDK, this sends no Graph request. Answers are made up from the logged-in
        /// token: any DELETE succeeds, and other queries return an empty data list.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            Result result = new Result { ResultDictionary = new Hashtable() };
            if (!IsLoggedIn)
            {
                result.Error = "not logged in";
            }
            else if (FailingQuery != null && query.StartsWith(FailingQuery))
            {
                result.Error = "request failed";
            }
            else if (method == HttpMethod.DELETE)
            {
                result.ResultDictionary["success"] = true;
            }
            else if (query.StartsWith("/me?fields="))
            {
                string id = AccessToken.CurrentAccessToken.UserId;
                result.ResultDictionary["id"] = id;
                result.ResultDictionary["token_for_business"] = "business_" + id;
                result.ResultDictionary["first_name"] = "Test";
                result.ResultDictionary["last_name"] = "User " + id;
                result.ResultDictionary["email"] = id + "@example.com";
            }
            else
            {
                result.ResultDictionary["data"] = new List<object>();
            }
            Debug.Log("[Facebook] API " + query + (result.Error == null ? "" : " error: " + result.Error));
            if (callback != null)
            {
                callback(result);
            }
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result = new Result { ResultDictionary = new Hashtable() };
            if (string.IsNullOrEmpty(TestUser))
            {
                result.Cancelled = true;
                result.ResultDictionary["cancelled"] = true;
            }
            else
            {
                List<string> granted = new List<string>(permissions);
                if (AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.UserId == TestUser)
                {
                    granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
                }
                AccessToken.CurrentAccessToken = new AccessToken { UserId = TestUser, TokenString = "token_" + TestUser, Permissions = granted };
                result.AccessToken = AccessToken.CurrentAccessToken;
                result.ResultDictionary["user_id"] = TestUser;
            }
            Debug.Log("[Facebook] login " + (result.Cancelled ? "cancelled" : "as " + TestUser));
            callback(result);
        }
    }
}
