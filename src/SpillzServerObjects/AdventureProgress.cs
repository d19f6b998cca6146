/*
 * Data class for one cup's progress record. It is read from JSON through the snake_case property
 * names and written back into a Hashtable under the same names.
 */
using System;
using System.Collections;
using Newtonsoft.Json;

namespace SpillzServerObjects
{
    /// <summary>A player's progress on one cup: the stars won per level index.</summary>
    [Serializable]
    public class AdventureProgress
    {
        public string objectID;
        [JsonProperty("cup_type")] public string cupType;
        [JsonProperty("updated_on")] public long updatedOn;
        [JsonProperty("level_stars")] public int[] levelStars;

        public Hashtable GenerateHashTable(bool includeObjectID)
        {
            Hashtable table = new Hashtable { { "cup_type", cupType }, { "updated_on", updatedOn }, { "level_stars", levelStars } };
            // A null objectID is never written, even when includeObjectID is true.
            if (includeObjectID && objectID != null)
            {
                table["objectID"] = objectID;
            }
            return table;
        }
    }
}
