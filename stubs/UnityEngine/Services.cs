// Stand-in for UnityEngine's services: Debug, Application, PlayerPrefs, JsonUtility, Resources, TextAsset, WWW and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Fixed at false here, while Unity gives true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
    }

    public static class Application
    {
        public static event Action quitting;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only prints here, while Unity opens the URL.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }

        public static void Quit()
        {
            Console.Out.WriteLine("Quit");
            quitting?.Invoke();
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static readonly JsonSerializerOptions fileOptions = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static string folder;

        public static string Folder
        {
            get { return folder; }
            set
            {
                folder = value;
                values.Clear();
                if (folder != null && File.Exists(FilePath))
                    foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)))
                        values[pair.Key] = pair.Value;
            }
        }

        static string FilePath { get { return Path.Combine(folder, "PlayerPrefs.json"); } }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// Saves the file at once here, while Unity keeps changes until Save or quitting.
        /// </summary>
        public static void SetString(string key, string value)
        {
            values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }

        public static void Save()
        {
            if (folder == null) return;
            Directory.CreateDirectory(folder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values, fileOptions));
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { PublicFieldsOnly } }
        };

        /// <summary>
        /// Private SerializeField fields are dropped here, though Unity's JsonUtility writes them.
        /// </summary>
        static void PublicFieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (!(info.Properties[i].AttributeProvider is FieldInfo f) || f.IsDefined(typeof(NonSerializedAttribute), false)) info.Properties.RemoveAt(i);
        }

        public static string ToJson(object obj)
        {
            return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            return string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, options);
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Types other than TextAsset or its bases give null here, while Unity loads those too.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var extension in new[] { ".json", ".txt", ".bytes" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class WWWForm
    {
        readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Never connects here: it is done at once, with empty text and a fixed error, where Unity
        /// downloads the URL.
        /// </summary>
        public WWW(string url) { this.url = url; }

        public WWW(string url, WWWForm form) : this(url) { }

        public string url { get; }
        public bool isDone { get { return true; } }
        public string text { get { return ""; } }
        public string error { get { return "Cannot connect to destination host"; } }
        public override bool keepWaiting { get { return false; } }

        public void Dispose() { }
    }
}
