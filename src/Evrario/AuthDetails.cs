/*
 * Holds the player's backend identity and keeps it as JSON under one PlayerPrefs key. Loading
 * returns the saved values, or fresh defaults with a new random install id when nothing is stored.
 * In both cases the edition version is overwritten with the running application's version.
 * SaveAuth takes the first player in a response as the player id and saves at once.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Evrario
{
    public class AuthDetails
    {
        private const string PREFS_KEY = "auth_details";

        public string authPlayerId;
        // Holds the social-network user id (FacebookAuth stores it here).
        public string facebookAccessToken;
        public string authInstallId = Guid.NewGuid().ToString();
        public string authGameId = "spillz";
        public string authGameEditionId = "spillz_android";
        public string authGameEditionVersion;

        public static AuthDetails LoadFromPlayerPreferences()
        {
            string json = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
            AuthDetails auth = json.Length > 0 ? JsonConvert.DeserializeObject<AuthDetails>(json) : new AuthDetails();
            auth.authGameEditionVersion = Core.Utils.Application.GetApplicationVersion();
            return auth;
        }

        public void SaveToPlayerPreferences()
        {
            PlayerPrefs.SetString(PREFS_KEY, JsonConvert.SerializeObject(this));
        }

        /// <summary>Adopts the identity of the player in the response.</summary>
        public void SaveAuth(ResponseObjectHandler response)
        {
            authPlayerId = response.GetHitFromIndex<EvrarioObjects.Player>(0).objectID;
            SaveToPlayerPreferences();
        }
    }
}
