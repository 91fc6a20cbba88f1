// Stand-in for the Unity engine: input, prefs, resources, camera, materials, sound and screen.
// There is no renderer and no sound device: Blit only notes the material, sounds print a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only these keys exist, and their numeric values differ from Unity's KeyCode, so a key cast
    /// to or from a number does not match Unity.
    /// </summary>
    public enum KeyCode { A, D, W, S, Y, LeftArrow, RightArrow, UpArrow, DownArrow, Space, Return, Escape, Mouse0, Mouse1 }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Engine.held.Contains(key);
        /// <summary>Only in the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) => Engine.held.Contains(key) && !Engine.heldBefore.Contains(key);
    }

    /// <summary>Kept in memory, read from a text file in the current folder on first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        public const string FileName = "playerprefs.txt";
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FileName))
                        foreach (var fields in File.ReadAllLines(FileName).Select(l => l.Split('\t')))
                            values[fields[0]] = fields[1] == "int" ? (object)int.Parse(fields[2], CultureInfo.InvariantCulture) : float.Parse(fields[2], CultureInfo.InvariantCulture);
                }
                return values;
            }
        }

        internal static void Unload() => values = null;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static float GetFloat(string key) => Values.TryGetValue(key, out var v) && v is float f ? f : 0;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void DeleteAll() => values = new Dictionary<string, object>();

        public static void Save() => File.WriteAllLines(FileName, Values.Select(kv =>
            $"{kv.Key}\t{(kv.Value is int ? "int" : "float")}\t{Convert.ToString(kv.Value, CultureInfo.InvariantCulture)}"));
    }

    public static class Resources
    {
        /// <summary>Every file in the Resources folder beside the program, by name, each as a Material.</summary>
        public static Object[] LoadAll(string path) =>
            Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", path)).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (Object)new Material { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
    }

    public class RenderTexture : Object { }

    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) => Engine.LastBlit = mat;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        /// <summary>The camera tagged MainCamera.</summary>
        public static Camera main => Engine.scene.Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1;
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"sound: {clip.name} at volume {volume:0.00}");
        }

        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale) => Console.WriteLine($"sound: {clip.name} at volume {volume * volumeScale:0.00}");
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer { }
    public class MeshRenderer : Renderer { }
    public class Canvas : Behaviour { }

    public static class Screen
    {
        /// <summary>
        /// Width and height stay 0 until SetResolution is called, while Unity reports the window's
        /// size from the start; the fullscreen and refresh-rate arguments are ignored.
        /// </summary>
        public static int width { get; private set; }
        public static int height { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        /// <summary>The program ends once this frame is done, after the prefs are written.</summary>
        public static void Quit() => Engine.quitting = true;
    }

    public class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; }
    }
}
