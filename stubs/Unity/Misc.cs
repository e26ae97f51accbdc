// Stand-in for Unity's UnityEngine services: Debug, Application, Resources, JsonUtility, Sprite, Texture2D, WWW, Animator, AudioSource.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine;

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);

    /// <summary>
    /// Only the first stack frame is printed here, where Unity logs the full stack trace.
    /// </summary>
    public static void LogException(Exception exception)
    {
        string where = exception.StackTrace?.Split('\n')[0].Trim();
        Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message + (where == null ? "" : " " + where));
    }
}

public enum SystemLanguage
{
    English,
    French,
    Portuguese,
    Spanish,
    Unknown
}

public static class Application
{
    public static bool runInBackground { get; set; }
    public static string bundleIdentifier => "com.truco.cliente";

    public static string persistentDataPath
    {
        get
        {
            string path = Environment.GetEnvironmentVariable("TRUCO_DATA_PATH");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".truco");
            }
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Only Spanish and English are recognised here, and every other culture gives Unknown, unlike
    /// Unity, which also reports French, Portuguese and its other languages.
    /// </summary>
    public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
    {
        "es" => SystemLanguage.Spanish,
        "en" => SystemLanguage.English,
        _ => SystemLanguage.Unknown
    };

    public static void Quit()
    {
        PlayerLoop.QuitRequested = true;
        Debug.Log("Application.Quit");
    }

    /// <summary>
    /// Unity opens the address in the system browser, but this stub only logs it.
    /// </summary>
    public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
}

public static class Resources
{
    static string Root(string path) => Path.Combine(AppContext.BaseDirectory, "Resources", path);

    public static T Load<T>(string path) where T : Object => File.Exists(Root(path + ".json")) ? Read<T>(Root(path + ".json")) : null;

    public static T[] LoadAll<T>(string path) where T : Object => !Directory.Exists(Root(path)) ? new T[0]
        : Directory.GetFiles(Root(path), "*.json").OrderBy(Path.GetFileName, StringComparer.Ordinal).Select(Read<T>).ToArray();

    static T Read<T>(string file) where T : Object
    {
        T o = (T)(typeof(ScriptableObject).IsAssignableFrom(typeof(T)) ? ScriptableObject.CreateInstance(typeof(T)) : Serial.New(typeof(T)));
        JsonUtility.FromJsonOverwrite(File.ReadAllText(file), o);
        o.name = Path.GetFileNameWithoutExtension(file);
        PlayerLoop.Method(o.GetType(), "OnEnable")?.Invoke(o, BindingFlags.DoNotWrapExceptions, null, null, null);
        return o;
    }
}

public static class JsonUtility
{
    sealed class Contract : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType) => Serial.Fields(objectType, false).ToList<MemberInfo>();

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract c = base.CreateObjectContract(objectType);
            if (!objectType.IsAbstract && !objectType.IsInterface)
            {
                c.DefaultCreator = () => Serial.New(objectType);
                c.DefaultCreatorNonPublic = false;
            }
            return c;
        }
    }

    static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new Contract(),
        ObjectCreationHandling = ObjectCreationHandling.Replace
    };

    public static string ToJson(object obj) => ToJson(obj, false);
    public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
    public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json, settings);
    public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);
}

public class Texture2D : Object
{
    public int width, height;
    internal byte[] data;

    public Texture2D(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    /// <summary>
    /// Unity decodes PNG or JPG data and resizes the texture, but this stub only keeps the bytes,
    /// leaves the size as given and returns true for any non-empty array.
    /// </summary>
    public bool LoadImage(byte[] data)
    {
        this.data = data;
        return data != null && data.Length > 0;
    }
}

public class Sprite : Object
{
    public Texture2D texture { get; private set; }

    /// <summary>
    /// The rect and pivot are ignored here, unlike Unity, which cuts the sprite from that rect of
    /// the texture.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
}

public class WWW : CustomYieldInstruction
{
    static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
    volatile bool done;

    public WWW(string url) => Task.Run(async () =>
    {
        try
        {
            bytes = url.StartsWith("http://") || url.StartsWith("https://") ? await http.GetByteArrayAsync(url)
                : File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
        }
        catch (Exception e)
        {
            error = e.Message;
            bytes = new byte[0];
        }
        done = true;
    });

    public string error { get; private set; }
    public byte[] bytes { get; private set; }
    public override bool keepWaiting => !done;

    public Texture2D texture
    {
        get
        {
            Texture2D t = new Texture2D(2, 2);
            t.LoadImage(bytes);
            return t;
        }
    }
}

public class Animator : Behaviour
{
    public readonly List<string> triggers = new List<string>();

    public string lastTrigger => triggers.LastOrDefault();
    public void SetTrigger(string name) => triggers.Add(name);
}

// A device stand-in: it only counts the times it played.
public class AudioSource : Behaviour
{
    [NonSerialized]
    public int timesPlayed;

    public void Play() => timesPlayed++;
}
