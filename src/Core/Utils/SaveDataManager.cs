/*
 * Each typed get/set wrapper funnels into GetValue or SetValue. These pick a bucket by the bare
 * key, then store or read under key plus suffix. GetBucket builds the bucket table lazily by
 * reflection over every concrete BucketBase subclass in the assembly, and rebuilds it whenever
 * persistentDataPath changes. A missing value returns the caller's default. Stored values are
 * converted back with Convert, so a value saved as one numeric type can be read as another.
 */
using System;
using System.Collections.Generic;

namespace Core.Utils
{
    /// <summary>
    /// Key-value save store. A key (or key prefix, for the forms with a suffix) goes to the bucket
    /// that registered it; other keys go to a default bucket. Values are stored under key + suffix.
    /// </summary>
    public static class SaveDataManager
    {
        private class DefaultBucket : BucketBase
        {
            public override string GetBucketKey()
            {
                return "BUCKET_DEFAULT";
            }
        }

        private static string s_path;
        private static Dictionary<string, BucketBase> s_keyBuckets;
        private static List<BucketBase> s_buckets;

        public static int GetInt(string key, int def = 0)
        {
            return GetInt(key, "", def);
        }

        /// <summary>
        /// Example: GetInt("coins", "_2") finds the bucket registered for "coins" and reads
        /// "coins_2" from it; the suffix never affects which bucket is chosen.
        /// </summary>
        public static int GetInt(string key, string suffix, int def = 0)
        {
            object value = GetValue(key, suffix);
            return value == null ? def : Convert.ToInt32(value);
        }

        public static void SetInt(string key, int value)
        {
            SetValue(key, "", value);
        }

        public static void SetInt(string key, string suffix, int value)
        {
            SetValue(key, suffix, value);
        }

        public static float GetFloat(string key, string suffix, float def)
        {
            object value = GetValue(key, suffix);
            return value == null ? def : Convert.ToSingle(value);
        }

        public static void SetFloat(string key, string suffix, float value)
        {
            SetValue(key, suffix, value);
        }

        public static bool GetBool(string key, string suffix, bool def)
        {
            object value = GetValue(key, suffix);
            return value == null ? def : Convert.ToBoolean(value);
        }

        public static void SetBool(string key, string suffix, bool value)
        {
            SetValue(key, suffix, value);
        }

        public static long GetLong(string key, long def)
        {
            object value = GetValue(key, "");
            return value == null ? def : Convert.ToInt64(value);
        }

        public static void SetLong(string key, long value)
        {
            SetValue(key, "", value);
        }

        /// <summary>
        /// GetBucket("") is called only to make sure the bucket list exists for the current path
        /// before deleting. Clearing s_keyBuckets then makes the next access rebuild every bucket
        /// from scratch.
        /// </summary>
        public static void DeleteAll()
        {
            GetBucket("");
            foreach (BucketBase bucket in s_buckets)
            {
                bucket.Delete();
            }
            s_keyBuckets = null;
        }

        private static object GetValue(string key, string suffix)
        {
            return GetBucket(key).GetValue(key + suffix);
        }

        private static void SetValue(string key, string suffix, object value)
        {
            GetBucket(key).SetValue(key + suffix, value);
        }

        private static BucketBase GetBucket(string key)
        {
            // Buckets are made afresh for each save folder (a new run or test picks its own).
            if (s_keyBuckets == null || s_path != UnityEngine.Application.persistentDataPath)
            {
                s_path = UnityEngine.Application.persistentDataPath;
                s_keyBuckets = new Dictionary<string, BucketBase>();
                // DefaultBucket goes in first, so s_buckets[0] is the fallback for unregistered
                // keys.
                s_buckets = new List<BucketBase> { new DefaultBucket() };
                foreach (Type type in typeof(BucketBase).Assembly.GetTypes())
                {
                    // Abstract classes cannot be instantiated, and DefaultBucket is already in the
                    // list, so both are skipped. Every other subclass needs a public parameterless
                    // constructor for Activator.CreateInstance.
                    if (type.IsSubclassOf(typeof(BucketBase)) && !type.IsAbstract && type != typeof(DefaultBucket))
                    {
                        BucketBase bucket = (BucketBase)Activator.CreateInstance(type);
                        bucket.AddKeys(s_keyBuckets);
                        s_buckets.Add(bucket);
                    }
                }
            }
            BucketBase found;
            // Lookup matches exact keys only, so any key that no bucket registered, including the
            // empty key, lands in the default bucket.
            return s_keyBuckets.TryGetValue(key, out found) ? found : s_buckets[0];
        }
    }
}
