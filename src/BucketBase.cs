/*
 * Subclasses name the file through GetBucketKey. The first GetValue or SetValue reads that file
 * into m_data and then calls ProcessDataFromDisk, and every SetValue rewrites the whole file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// A group of save keys kept in one JSON file under the persistent data path, loaded on first use
/// and written on every change.
/// </summary>
public abstract class BucketBase
{
    protected Dictionary<string, object> m_data;
    private bool m_loaded;

    public virtual void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
    }

    public abstract string GetBucketKey();

    protected virtual void ProcessDataFromDisk()
    {
    }

    public object GetValue(string key)
    {
        Load();
        object value;
        // Returns null when there is no file or no such key.
        return m_data != null && m_data.TryGetValue(key, out value) ? value : null;
    }

    public void SetValue(string key, object value)
    {
        Load();
        if (m_data == null)
        {
            m_data = new Dictionary<string, object>();
        }
        m_data[key] = value;
        File.WriteAllText(GetPath(), JsonSerializer.Serialize(m_data));
    }

    public void Delete()
    {
        File.Delete(GetPath());
    }

    private void Load()
    {
        if (m_loaded)
        {
            return;
        }
        // Marked as loaded before reading, so loading is tried only once; with no file, m_data
        // stays null until a SetValue.
        m_loaded = true;
        string path = GetPath();
        if (File.Exists(path))
        {
            m_data = new Dictionary<string, object>();
            foreach (KeyValuePair<string, JsonElement> pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
            {
                m_data[pair.Key] = FromJson(pair.Value);
            }
        }
        ProcessDataFromDisk();
    }

    private static object FromJson(JsonElement element)
    {
        long number;
        switch (element.ValueKind)
        {
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            case JsonValueKind.Number:
                // Whole numbers that fit a long come back as long and others as double. An int
                // stored by SetValue therefore stays an int until the file is reloaded and is a
                // long after; for example 3 reads back as 3L and 2.5 as 2.5.
                return element.TryGetInt64(out number) ? (object)number : element.GetDouble();
            default:
                // Strings come back as strings and a JSON null as null; arrays or objects make
                // GetString throw.
                return element.GetString();
        }
    }

    private string GetPath()
    {
        return Path.Combine(Application.persistentDataPath, GetBucketKey() + ".json");
    }
}
