// Stand-in for the Easy Save 2 store (ES2, not served): keys and values as JSON in the file
// ES2.txt under Application.persistentDataPath, so they last from run to run.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES2
{
    static Dictionary<string, JsonElement> values;
    static string loadedFrom;

    public static void Save<T>(T value, string key)
    {
        Open();
        values[key] = JsonSerializer.SerializeToElement(value);
        string folder = Application.persistentDataPath;
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }
        File.WriteAllText(FilePath(), JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
    }

    // A key never saved loads as default(T).
    public static T Load<T>(string key)
    {
        Open();
        JsonElement value;
        if (!values.TryGetValue(key, out value))
        {
            return default(T);
        }
        return value.Deserialize<T>();
    }

    public static bool Exists(string key)
    {
        Open();
        return values.ContainsKey(key);
    }

    static string FilePath()
    {
        return Path.Combine(Application.persistentDataPath ?? "", "ES2.txt");
    }

    // Reads the file again whenever the data path has changed since the last read.
    static void Open()
    {
        string folder = Application.persistentDataPath ?? "";
        if (values != null && loadedFrom == folder)
        {
            return;
        }
        loadedFrom = folder;
        string path = FilePath();
        values = File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
            : new Dictionary<string, JsonElement>();
    }
}
