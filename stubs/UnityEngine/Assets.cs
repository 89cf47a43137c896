// Stand-in for the Unity engine (not Unity's code): assets, rendering, animation, sound, saved preferences and downloads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width = 1, height = 1;
    }

    public class Texture2D : Texture
    {
        // A PNG's size is in its header.
        internal static Texture2D FromPng(string name, byte[] png)
        {
            var t = new Texture2D { name = name };
            if (png.Length >= 24)
            {
                t.width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
                t.height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            }
            return t;
        }
    }

    public class AudioClip : Object { }
    public class Font : Object { }
    public class AssetBundle : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // The game's Resources folder, copied beside the program.
        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var o)) return o;
            var file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path);
            var name = Path.GetFileName(path);
            // Only PNG, WAV and TTF files are found here; Unity's Resources.Load also loads other
            // asset types, such as prefabs and materials. A path that is not found caches and
            // returns null.
            if (File.Exists(file + ".png")) o = Texture2D.FromPng(name, File.ReadAllBytes(file + ".png"));
            else if (File.Exists(file + ".wav")) o = new AudioClip { name = name };
            else if (File.Exists(file + ".ttf")) o = new Font { name = name };
            return loaded[path] = o;
        }

        public static Object Load(string path, Type type)
        {
            var o = Load(path);
            return type.IsInstanceOfType(o) ? o : null;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, (Texture texture, Vector2 offset)> textures = new Dictionary<string, (Texture, Vector2)>();
        public Color color = Color.white;

        public void SetTexture(string property, Texture texture) { textures[property] = (texture, GetTextureOffset(property)); }
        public Texture GetTexture(string property) { return textures.TryGetValue(property, out var t) ? t.texture : null; }
        public Vector2 GetTextureOffset(string property) { return textures.TryGetValue(property, out var t) ? t.offset : new Vector2(); }
        public void SetTextureOffset(string property, Vector2 offset) { textures[property] = (GetTexture(property), offset); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = { new Material() };
        public Material material { get { return materials[0]; } set { materials[0] = value; } }

        internal override Component Copy()
        {
            var copy = (Renderer)base.Copy();
            copy.materials = (Material[])materials.Clone();
            return copy;
        }
    }

    public class AnimationState
    {
        public string name;
        public float length, time;
        public bool enabled;
        internal bool loop;
        internal string message;
        public float normalizedTime { get { return time / length; } set { time = value * length; } }
        internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
    }

    public class Animation : Component, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();

        // The scene's side: a clip with its length; a looping one starts over, and a message is sent as it starts (an animation event).
        public void AddClip(string name, float length, bool loop = false, string message = null)
        {
            states.Add(new AnimationState { name = name, length = length, loop = loop, message = message });
        }

        public bool isPlaying { get { return states.Any(s => s.enabled); } }
        public bool Play() { return states.Count > 0 && Play(states[0].name); }

        public bool Play(string name)
        {
            var state = states.FirstOrDefault(s => s.name == name);
            if (state == null) return false;
            Stop();
            state.enabled = true;
            if (state.message != null) SendMessage(state.message);
            return true;
        }

        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0; } }

        internal void Step(float dt)
        {
            foreach (var s in states.Where(s => s.enabled))
            {
                s.time += dt;
                if (s.time < s.length) continue;
                if (s.loop) s.time %= s.length;
                else s.enabled = false;
            }
        }

        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }

        internal override Component Copy()
        {
            var copy = (Animation)base.Copy();
            copy.states = states.Select(s => s.Copy()).ToList();
            return copy;
        }
    }

    // Sound is recorded, not played: AudioListener.heard holds what was heard.
    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play() { AudioListener.Hear(clip); }
        /// <summary>
        /// The delay is ignored here, unlike Unity, where Play(ulong) delays the start by that many
        /// samples.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        /// <summary>
        /// The position is ignored here, unlike Unity, which plays the clip in 3D at that point.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { AudioListener.Hear(clip); }
    }

    public static class AudioListener
    {
        public static float volume = 1;
        public static bool pause;
        public static readonly List<string> heard = new List<string>();

        internal static void Hear(AudioClip clip) { if (!pause && volume > 0 && clip) heard.Add(clip.name); }
    }

    // Kept in a file under Application.persistentDataPath.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;

        static string File_ { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null || loadedFrom != File_)
                {
                    loadedFrom = File_;
                    prefs = File.Exists(loadedFrom) ? File.ReadAllLines(loadedFrom).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }
        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Prefs[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(File_, Prefs.Select(p => p.Key + "\t" + p.Value));
        }
    }

    // A download from a file:// address, or an http:// one on this machine: it arrives over a couple of seconds,
    // and is done a moment after all has arrived.
    public class WWW : IDisposable
    {
        static readonly List<WWW> downloads = new List<WWW>();
        readonly Task<byte[]> task;
        float received;
        public bool isDone;
        public string error;
        public byte[] bytes;

        public WWW(string url)
        {
            task = url.StartsWith("file://") ? Read(url.Substring(7)) : new HttpClient().GetByteArrayAsync(url);
            downloads.Add(this);
        }

        static Task<byte[]> Read(string path)
        {
            try { return Task.FromResult(File.ReadAllBytes(path)); }
            catch (Exception e) { return Task.FromException<byte[]>(e); }
        }

        public float progress { get { return Math.Min(1, received); } }
        public Texture2D texture { get { return Texture2D.FromPng("", bytes ?? new byte[0]); } }
        /// <summary>
        /// Any completed download without an error gives an empty bundle, whatever its bytes,
        /// unlike Unity, which builds the bundle from the downloaded data.
        /// </summary>
        public AssetBundle assetBundle { get { return error == null && isDone ? new AssetBundle() : null; } }

        internal static void Step()
        {
            foreach (var w in downloads.ToArray())
            {
                if (!w.task.IsCompleted) continue;
                if (w.task.IsFaulted) w.error = w.task.Exception.InnerException.Message;
                else w.bytes = w.task.Result;
                w.received += 0.02f;
                if (w.error != null || w.received >= 1.2f) { w.isDone = true; downloads.Remove(w); }
            }
        }

        public void Dispose() { downloads.Remove(this); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
        }
    }

    // The store's licence server: it always refuses.
    public static class iPhoneUtils
    {
        public static bool isApplicationGenuineAvailable { get { return false; } }
        public static bool isApplicationGenuine { get { return false; } }
    }
}
