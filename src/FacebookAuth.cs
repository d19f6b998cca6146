/*
 * Handles Facebook login for the game account. It requests the read permissions, or only the
 * missing ones when already logged in. It then fetches token_for_business from the Graph API and
 * authenticates with the backend using that id and the access token. A successful response is
 * compared with the local player: a different player leads to a silent swap or a yes/no popup, and
 * the same player reports SAME_ACCOUNT. A 401 from the backend instead writes the Facebook name
 * and ids onto the current player and reports MERGE. Failures on the new-login path log out of
 * Facebook and call the fail callback.
 */
using Core.Analytics;
using Core.Debugging;
using Core.Events;
using Core.Facebook;
using Core.Localisation;
using Core.Utils;
using Facebook.Unity;
using Evrario;
using EvrarioObjects;
using EvrarioRequests;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public static class FacebookAuth
{
    /// <summary>
    /// Tells success callbacks which path finished: SILENT_SWAP for a silent account swap, MERGE
    /// after a 401 update, SAME_ACCOUNT when the ids match, and PERMISSION_ADD when permissions
    /// were added or already held.
    /// </summary>
    public enum LoginType
    {
        SILENT_SWAP,
        SWAP,
        MERGE,
        SAME_ACCOUNT,
        PERMISSION_ADD
    }

    /// <summary>
    /// Server status codes; LoginCheckErrorCode merges the accounts on COULD_NOT_AUTHENTICATE.
    /// </summary>
    public const int USER_EXISTS_SERVER_CODE = 409;

    public const int COULD_NOT_AUTHENTICATE = 401;

    /// <summary>
    /// Key read from the backend error table in LoginCheckErrorCode. Its value is cast to int
    /// there.
    /// </summary>
    public const string CODE = "code";

    private const string LINK_IMAGE = "Icon-Logout-Facebook";

    /// <summary>
    /// Seconds in one day, the refresh interval of UpdateFacebookData.
    /// </summary>
    private const long DAY = 86400;

    /// <summary>
    /// A new list is built on each call, because AddReadPermissions removes granted entries from
    /// the list it gets.
    /// </summary>
    public static List<string> GetReadPermissions()
    {
        List<string> list = new List<string>();
        list.Add("public_profile");
        list.Add("email");
        list.Add("user_friends");
        return list;
    }

    public static List<string> GetPublishPermissions()
    {
        List<string> list = new List<string>();
        list.Add("publish_actions");
        return list;
    }

    /// <summary>
    /// Runs only when the SDK is initialised and the auth details hold a stored
    /// facebookAccessToken. Login failures are ignored. On success it checks app requests and runs
    /// the daily data refresh.
    /// </summary>
    public static void TryReLogin()
    {
        if (FB.IsInitialized)
        {
            AuthDetails authPlayer = SpillzServer.Instance.GetAuthPlayer();
            if (!string.IsNullOrEmpty(authPlayer.facebookAccessToken))
            {
                Login(delegate
                {
                }, delegate (LoginType type)
                {
                    CheckAppRequests();
                    UpdateFacebookData();
                });
            }
        }
    }

    public static void Login()
    {
        // Both callbacks are no-ops, so the caller learns nothing about the outcome.
        Login(delegate
        {
        }, delegate (LoginType type)
        {
        });
    }

    /// <summary>
    /// Without a login, a full login runs first and publish permissions follow. The success
    /// callback then always gets PERMISSION_ADD, and the login type is dropped. If the login ends
    /// in the swap popup, no success fires, so publish permissions are never requested.
    /// </summary>
    public static void CheckPublishPermissionsOrLogin(Action failCallback, Action<LoginType> sucessCallback, Action swapPopupCallback = null, bool silent = false)
    {
        if (!FacebookHelper.IsLoggedIn())
        {
            Login(failCallback, delegate (LoginType type)
            {
                AddPublishPermissions(failCallback, sucessCallback);
            }, swapPopupCallback, silent);
        }
        else
        {
            AddPublishPermissions(failCallback, sucessCallback);
        }
    }

    public static void Login(Action failCallback, Action<LoginType> sucessCallback, Action swapPopupCallback = null, bool silent = false)
    {
        // Login always goes through the read-permission path.
        CheckReadPermissionsOrLogin(failCallback, sucessCallback, swapPopupCallback, silent);
    }

    public static void CheckReadPermissionsOrLogin(Action failCallback, Action<LoginType> sucessCallback, Action swapPopupCallback = null, bool silent = false)
    {
        if (!FacebookHelper.IsLoggedIn())
        {
            List<string> permissions = GetReadPermissions();
            // The loading overlay is raised before the SDK dialog. It is lowered in the callback
            // before the result is handled.
            MonoSingleton<FullScreenLoading>.Instance.RequestSent();
            FB.LogInWithReadPermissions(permissions, delegate (ILoginResult result)
            {
                MonoSingleton<FullScreenLoading>.Instance.RequestReceived();
                AuthLoginCallback(result, failCallback, sucessCallback, swapPopupCallback, silent);
            });
        }
        else
        {
            AddReadPermissions(failCallback, sucessCallback);
        }
    }

    public static void AuthLoginCallback(ILoginResult result, Action failCallback, Action<LoginType> sucessCallback, Action swapPopupCallback = null, bool silent = false)
    {
        // Only a result with no error that was not cancelled goes on to backend authentication.
        if (result.Error == null && !result.Cancelled)
        {
            // The wrapped callback saves the Facebook user id before forwarding the type. It runs
            // only on the success paths of the backend steps.
            ProceedToAuthenticate(result, failCallback, delegate (LoginType type)
            {
                SaveFacebookToken(result.AccessToken.UserId, null);
                sucessCallback(type);
            }, swapPopupCallback, silent);
            // Sent as soon as the SDK login succeeds, before the backend authentication has
            // finished.
            Dispatcher.SendEvent("facebook_login_success");
        }
        else
        {
            Debugger.Log("Login: FB.LogInWithReadPermissions " + Debugger.ServerObjectAsString(new Hashtable(result.ResultDictionary), 0), Debugger.Severity.ERROR);
            FB.LogOut();
            failCallback();
            Dispatcher.SendEvent("facebook_login_fail");
        }
    }

    /// <summary>
    /// Reads AccessToken.CurrentAccessToken.Permissions, so a current token is expected. For
    /// example, if publish_actions is already granted, the list ends up empty and success is
    /// reported without calling the SDK.
    /// </summary>
    public static void AddPublishPermissions(Action failCallback, Action<LoginType> sucessCallback)
    {
        List<string> permissions = GetPublishPermissions();
        //Prune permissions that are granted already.
        foreach (string permission in AccessToken.CurrentAccessToken.Permissions)
        {
            permissions.Remove(permission);
        }

        if (permissions.Count > 0)
        {
            FB.LogInWithPublishPermissions(permissions, delegate (ILoginResult result)
            {
                if (result.Error == null && !result.Cancelled)
                {
                    sucessCallback(LoginType.PERMISSION_ADD);
                }
                else
                {
                    failCallback();
                }
            });
        }
        else
        {
            sucessCallback(LoginType.PERMISSION_ADD);
        }
    }

    /// <summary>
    /// Works like AddPublishPermissions. For example, if public_profile and email are granted, only
    /// user_friends is requested. On failure it does not log out.
    /// </summary>
    public static void AddReadPermissions(Action failCallback, Action<LoginType> sucessCallback)
    {
        List<string> permissions = GetReadPermissions();
        foreach (string permission in AccessToken.CurrentAccessToken.Permissions)
        {
            permissions.Remove(permission);
        }

        if (permissions.Count > 0)
        {
            FB.LogInWithReadPermissions(permissions, delegate (ILoginResult result)
            {
                if (result.Error == null && !result.Cancelled)
                {
                    sucessCallback(LoginType.PERMISSION_ADD);
                }
                else
                {
                    failCallback();
                }
            });
        }
        else
        {
            sucessCallback(LoginType.PERMISSION_ADD);
        }
    }

    /// <summary>
    /// Callers pass the Facebook user id here. That id is stored in facebookAccessToken and
    /// persisted before the optional callback runs.
    /// </summary>
    public static void SaveFacebookToken(string token, Action swapPopupCallback)
    {
        SpillzServer.Instance.AuthDetails.facebookAccessToken = token;
        SpillzServer.Instance.AuthDetails.SaveToPlayerPreferences();
        if (swapPopupCallback != null)
        {
            swapPopupCallback();
        }
    }

    public static void ProceedToAuthenticate(ILoginResult result, Action failCallback, Action<LoginType> successCallback, Action swapPopupCallback, bool silent)
    {
        // Step one gets the business id. Step two authenticates with it: backend errors go to
        // LoginCheckErrorCode together with the original login result, and successes go to the
        // swap check.
        FB.API("/me?fields=token_for_business", HttpMethod.GET, delegate (IGraphResult graphResult)
        {
            // A failed graph call, or one without the key, logs out and fails, as a backend error does.
            bool hasBusinessToken = string.IsNullOrEmpty(graphResult.Error) && !graphResult.Cancelled && graphResult.ResultDictionary.Contains("token_for_business");
            if (!hasBusinessToken)
            {
                FB.LogOut();
                failCallback();
                return;
            }
            string businessId = graphResult.ResultDictionary["token_for_business"] as string;
            Authenticate(businessId, delegate (Hashtable error)
            {
                LoginCheckErrorCode(businessId, error, result, failCallback, successCallback, silent);
            }, delegate (ResponseObjectHandler responseHandler)
            {
                LoginCheckIfNeedToSwapUsers(responseHandler, failCallback, successCallback, swapPopupCallback, silent);
            });
        });
    }

    /// <summary>
    /// Builds the backend request from the stored auth ids, the device language code, the current
    /// token's user id and token string, and the business id.
    /// </summary>
    private static void Authenticate(string fbBusinessId, Action<Hashtable> failCallback, Action<ResponseObjectHandler> sucessCallback)
    {
        AccessToken currentAccessToken = AccessToken.CurrentAccessToken;
        string authPlayerId = SpillzServer.Instance.AuthDetails.authPlayerId;
        string authInstallId = SpillzServer.Instance.AuthDetails.authInstallId;
        string authGameId = SpillzServer.Instance.AuthDetails.authGameId;
        string authGameEditionId = SpillzServer.Instance.AuthDetails.authGameEditionId;
        string authGameEditionVersion = SpillzServer.Instance.AuthDetails.authGameEditionVersion;
        string languageCode = MonoSingleton<DeviceSettingsManager>.Instance.Settings.GetLanguageCode();
        EvrarioRequests.Users.FBAuthOptions options = new EvrarioRequests.Users.FBAuthOptions(authPlayerId, currentAccessToken.UserId, fbBusinessId, currentAccessToken.TokenString, authInstallId, languageCode, authGameId, authGameEditionId, authGameEditionVersion);
        EvrarioRequests.Users.FacebookaAuthenticate(options, failCallback, sucessCallback, null);
    }

    public static void LoginCheckIfNeedToSwapUsers(ResponseObjectHandler responseHandler, Action failCallback, Action<LoginType> successCallback, Action swapPopupCallback, bool silent)
    {
        EvrarioObjects.Player hitFromIndex = responseHandler.GetHitFromIndex<EvrarioObjects.Player>(0);
        EvrarioObjects.Player player = MonoSingleton<PlayerHandler>.Instance.GetPlayer();
        // Players are matched by objectID. The player in hit 0 of the response is compared with
        // the local player.
        if (hitFromIndex.objectID != player.objectID)
        {
            // Silent mode swaps without asking. On the popup path successCallback is never called,
            // so anything chained on success stops here.
            if (silent)
            {
                SwapAccount(responseHandler);
                successCallback(LoginType.SILENT_SWAP);
            }
            else
            {
                SwapAccountPopup(responseHandler);
            }
            // This runs on both branches. The token is saved by the silent path's success callback,
            // or once the player accepts the swap in the popup.
            if (swapPopupCallback != null)
            {
                swapPopupCallback();
            }
        }
        else
        {
            successCallback(LoginType.SAME_ACCOUNT);
        }
    }

    /// <summary>
    /// Steps run in order: save the new auth, set the player, load save data from the server, and
    /// only then clear the local cache and send the swapped event.
    /// </summary>
    private static void SwapAccount(ResponseObjectHandler responseHandler)
    {
        SpillzServer.Instance.AuthDetails.SaveAuth(responseHandler);
        MonoSingleton<PlayerHandler>.Instance.SetPlayer(responseHandler.GetHitFromIndex<EvrarioObjects.Player>(0));
        MonoSingleton<FullScreenLoading>.Instance.RequestSent();
        SpillzSaveManager.Instance.LoadFromServer(delegate
        {
            MonoSingleton<FullScreenLoading>.Instance.RequestReceived();
            SpillzServer.Instance.NukeLocalCache();
            GeneralEvents.SendFacebookAccountSwappedEvent();
        });
    }

    public static void LoginCheckErrorCode(string fbBusinessId, Hashtable error, ILoginResult result, Action failCallback, Action<LoginType> successCallback, bool silent)
    {
        AccessToken accessToken = result.AccessToken;
        // Only a boxed int code of 401 continues. Any other code, or an error without a code key,
        // logs out and fails.
        if (error.ContainsKey(CODE) && (int)error[CODE] == COULD_NOT_AUTHENTICATE)
        {
            string fbUserId = accessToken.UserId;
            string fbToken = accessToken.TokenString;
            FB.API("/me?fields=first_name,last_name,email,age_range", HttpMethod.GET, delegate (IGraphResult graphResult)
            {
                if (string.IsNullOrEmpty(graphResult.Error) && !graphResult.Cancelled)
                {
                    // The name is first_name and last_name joined by a single space. Both keys
                    // must be present in the Graph result.
                    string name = (string)graphResult.ResultDictionary["first_name"] + " " + (string)graphResult.ResultDictionary["last_name"];
                    EvrarioRequests.Users.UpdateOptions options = new EvrarioRequests.Users.UpdateOptions(null, fbToken, fbBusinessId, name, fbUserId, null);
                    UpdatePlayer(options, failCallback, successCallback, silent);
                }
                else
                {
                    FB.LogOut();
                    failCallback();
                }
            }, null);
            // Runs right away, without waiting for the Graph request above.
            CheckAppRequests();
        }
        else
        {
            FB.LogOut();
            failCallback();
        }
    }

    /// <summary>
    /// A backend error logs out and fails. On success, the player from hit 0 replaces the local
    /// player and MERGE is reported.
    /// </summary>
    private static void UpdatePlayer(EvrarioRequests.Users.UpdateOptions options, Action failCallback, Action<LoginType> successCallback, bool silent)
    {
        EvrarioRequests.Users.UpdateUser(options, delegate (Hashtable errorResponse)
        {
            FB.LogOut();
            failCallback();
        }, delegate (ResponseObjectHandler objectHanlder)
        {
            GrabFacebookPhoto(null, null, null);
            GrabFacebookCover(null, null, null);
            MonoSingleton<PlayerHandler>.Instance.SetPlayer(objectHanlder.GetHitFromIndex<EvrarioObjects.Player>(0));
            successCallback(LoginType.MERGE);
        }, null);
    }

    public static void CheckAppRequests()
    {
        // Collects the full id of every pending app request and deletes each one.
        FacebookHelper.GetAppRequests(delegate (IGraphResult result)
        {
            // A failed request, or one without a "data" list, leaves nothing to delete.
            bool hasData = string.IsNullOrEmpty(result.Error) && result.ResultDictionary.Contains("data");
            if (!hasData)
            {
                return;
            }
            List<object> data = result.ResultDictionary["data"] as List<object>;
            List<string> appRequestIds = new List<string>();
            List<string> requestIds = new List<string>();
            for (int i = 0; i < data.Count; i++)
            {
                // Each entry is expected to be a dictionary holding a string "id".
                Dictionary<string, object> appRequest = data[i] as Dictionary<string, object>;
                string appRequestId = appRequest["id"] as string;
                // The part before the first underscore is kept. For example, "12_34" gives "12",
                // and an id with no underscore is kept whole.
                string requestId = appRequestId.Split('_')[0];

                requestIds.Add(requestId);
                appRequestIds.Add(appRequestId);
            }

            if (requestIds.Count > 0)
            {
                DeleteAppRequests(appRequestIds);
            }
            else if (appRequestIds.Count > 0)
            {
                DeleteAppRequests(appRequestIds);
            }
        }, null);
    }

    /// <summary>
    /// Issues one delete call per id, in list order.
    /// </summary>
    private static void DeleteAppRequests(List<string> appRequestIdList)
    {
        for (int i = 0; i < appRequestIdList.Count; i++)
        {
            FacebookHelper.DeleteAppRequests(appRequestIdList[i]);
        }
    }

    /// <summary>
    /// Button 0 accepts the swap and saves the token. Any other button logs out, so the current
    /// local player stays in place.
    /// </summary>
    private static void SwapAccountResponse(int button, ResponseObjectHandler responseHandler)
    {
        if (button == 0)
        {
            SwapAccount(responseHandler);
            SaveFacebookToken(AccessToken.CurrentAccessToken.UserId, null);
        }
        else
        {
            FB.LogOut();
        }
    }

    private static void SwapAccountPopup(ResponseObjectHandler responseHandler)
    {
        // Both texts are localisation keys looked up through TextManager.
        string title = TextManager.Get("FacebookConnect.Swap");
        string message = TextManager.Get("FacebookConnect.Swap2");
        UI.Screen currentScreen = MonoSingleton<ScreenManager>.Instance.GetCurrentScreen();
        Canvas canvas = currentScreen.GetComponentInChildren<Canvas>();
        Transform parent = (canvas == null) ? currentScreen.transform : canvas.transform;
        // The button index from the popup goes to SwapAccountResponse. Init fills in the texts
        // after the popup is shown.
        PopupYesNo popupYesNo = PopupBase.ShowPopup<PopupYesNo>("Prefabs/PopUps/PopupYesNo", delegate (int button)
        {
            SwapAccountResponse(button, responseHandler);
        });
        popupYesNo.Init(title, message, null, null);
    }

    private static void SucessLinkPopup()
    {
    }

    private static void GrabPhotoDecission(int buttonIndex)
    {
        if (buttonIndex == 0)
        {
            GrabFacebookPhoto(null, null, null);
            GrabFacebookCover(null, null, null);
        }
    }

    public static void GrabFacebookPhoto(Action<Hashtable> failCallback = null, Action<ResponseObjectHandler> successCallback = null, Action<Texture2D> textureLoadedCallback = null)
    {
    }

    public static void GrabFacebookCover(Action<Hashtable> failCallback = null, Action<ResponseObjectHandler> successCallback = null, Action<Texture2D> textureLoadedCallback = null)
    {
    }

    /// <summary>
    /// The texture is passed on only when textureLoadedCallback is given. Without it the method
    /// does nothing.
    /// </summary>
    public static void GrabImageGeneric(string arg, Texture2D texture, Action<Hashtable> failCallback, Action<ResponseObjectHandler> successCallback, Action<Texture2D> textureLoadedCallback)
    {
        if (textureLoadedCallback != null)
        {
            textureLoadedCallback.Invoke(texture);
        }
    }

    /// <summary>
    /// Runs at most once per DAY. With a stored stamp of 1000 and a current time of 87400, the gap
    /// is 86400, which reaches DAY, so the refresh runs. A missing stamp reads as 0, so the first
    /// logged-in run always refreshes.
    /// </summary>
    public static void UpdateFacebookData()
    {
        if (FB.IsLoggedIn)
        {
            long lastUpdateStamp = SaveDataManager.GetLong("fb_last_info_update_stamp", 0L);
            long secondsSinceUpdate = Date.GetEpochTimeSeconds() - lastUpdateStamp;
            if (secondsSinceUpdate >= DAY)
            {
                FB.API("/me?fields=token_for_business", HttpMethod.GET, delegate (IGraphResult graphResult)
                {
                    // A failed request writes no stamp, so the refresh is tried again at the next start.
                    bool hasBusinessToken = string.IsNullOrEmpty(graphResult.Error) && graphResult.ResultDictionary.Contains("token_for_business");
                    if (!hasBusinessToken)
                    {
                        return;
                    }
                    string fbBusinessId = graphResult.ResultDictionary["token_for_business"] as string;
                    AccessToken currentAccessToken = AccessToken.CurrentAccessToken;
                    string userId = currentAccessToken.UserId;
                    string fbToken = currentAccessToken.TokenString;
                    EvrarioRequests.Users.UpdateOptions options = new EvrarioRequests.Users.UpdateOptions(null, fbToken, fbBusinessId, null, userId, null);
                    // The update is sent with no callbacks, and the stamp is written right after
                    // it, whatever the backend answers.
                    EvrarioRequests.Users.UpdateUser(options, null, null, null);
                    SaveDataManager.SetLong("fb_last_info_update_stamp", Date.GetEpochTimeSeconds());
                });
            }
        }
    }
}
