// Stand-in for the Unity engine: time, input, saved values, resources, and the renderer behind screenshots
// (a picture of one colour, the main camera's background).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine;

/// <summary>
/// Imitates Unity's static services outside the engine, keeping saved values and text resources in
/// files beside the program.
/// </summary>
public static class Time
{
    public static float deltaTime = 0.02f;
    public static float fixedDeltaTime = 0.02f;
    public static float timeScale = 1;
}

public static class Application
{
    public static int targetFrameRate = -1;
    /// <summary>
    /// Points at the program's own folder, unlike Unity, where dataPath is the project's Assets
    /// folder in the editor or the player's data folder.
    /// </summary>
    public static string dataPath = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
}

public enum KeyCode
{
    Space,
    Mouse0
}

public static class Input
{
    internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
}

// Kept in a small file beside the program, a line "key=value" each.
public static class PlayerPrefs
{
    static readonly string file = Path.Combine(Application.dataPath, "PlayerPrefs.txt");
    static Dictionary<string, string> values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

    public static int GetInt(string key) => int.TryParse(GetString(key), out int value) ? value : 0;

    public static string GetString(string key) => values.TryGetValue(key, out string value) ? value : "";

    public static void SetInt(string key, int value) => SetString(key, value.ToString());

    public static void SetString(string key, string value)
    {
        values[key] = value;
        // Rewrites the whole file on every change, while Unity keeps changes in memory until
        // PlayerPrefs.Save is called or the application quits.
        Save();
    }

    public static void DeleteAll()
    {
        values.Clear();
        Save();
    }

    static void Save() => File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
}

public class TextAsset : Object
{
    public string text;
}

// Prefabs are those the host handed in by name; a text is read from Resources/NAME.txt beside the program; else null.
public static class Resources
{
    internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

    public static Object Load(string path)
    {
        string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
        return prefabs.TryGetValue(path, out Object prefab) ? prefab : File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } : null;
    }

    public static Object Load(string path, Type type)
    {
        Object found = Load(path);
        return type.IsInstanceOfType(found) ? found : null;
    }

    public static T Load<T>(string path) where T : Object => Load(path) as T;
}

public static class ScreenCapture
{
    // Writes an 8×8 PNG of the main camera's background colour.
    public static void CaptureScreenshot(string filename)
    {
        Color32 color = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().backgroundColor;
        MemoryStream pixels = new MemoryStream();
        using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
        {
            for (int i = 0; i < 8 * 25; i++)
            {
                zlib.WriteByte(i % 25 == 0 ? (byte)0 : (i % 25 % 3 == 1 ? color.r : i % 25 % 3 == 2 ? color.g : color.b));
            }
        }
        using (FileStream png = File.Create(filename))
        {
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, 8, 0, 0, 0, 8, 8, 2, 0, 0, 0 });
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
        }
    }

    static void Chunk(Stream png, string type, byte[] data)
    {
        byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        byte[] number = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
        png.Write(number);
        png.Write(body);
        uint crc = 0xFFFFFFFF;
        foreach (byte b in body)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
            }
        }
        BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
        png.Write(number);
    }
}
