/*
 * Stand-in for the Unity engine (not the engine itself): textures that keep their size, format and
 * bytes (nothing is decoded or drawn), audio clips and sources that keep their state (no sound
 * device), local WWW reads, blank animation clips that call their end event, and the Java bridge,
 * which hands calls to the host's .NET class of the same full name.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32,
        RGB24,
        RGBA32,
        PVRTC_RGBA4
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow
    }

    public enum VerticalWrapMode
    {
        Truncate,
        Overflow
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private static Texture2D _white;
        private Color32[] _pixels;
        private byte[] _data = new byte[0];

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            _pixels = new Color32[width * height];
        }

        public TextureFormat format { get; private set; }

        public static Texture2D whiteTexture
        {
            get
            {
                if (_white == null)
                {
                    _white = new Texture2D(4, 4);
                    _white.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), 16).ToArray());
                }
                return _white;
            }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])_pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            _pixels = (Color32[])colors.Clone();
        }

        /// <summary>
        /// Only stores the bytes and returns true for any data, so width, height and pixels stay as
        /// constructed, where Unity decodes the image and resizes the texture.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            _data = data;
            return true;
        }

        public void LoadRawTextureData(byte[] data)
        {
            _data = data;
        }

        public byte[] GetRawTextureData()
        {
            return _data;
        }

        public byte[] EncodeToJPG()
        {
            return _data;
        }

        /// <summary>
        /// Does nothing, while Unity copies screen pixels into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private bool _paused;

        public AudioClip clip;
        public float time;
        public float volume = 1;
        public bool loop;
        public bool playOnAwake = true;

        /// <summary>
        /// Only Play, Pause, UnPause and Stop change this, so a played clip never ends and time
        /// never advances. playOnAwake starts nothing.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            _paused = false;
        }

        public void Pause()
        {
            _paused = isPlaying || _paused;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying = isPlaying || _paused;
            _paused = false;
        }

        public void Stop()
        {
            isPlaying = false;
            _paused = false;
            time = 0;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    /// <summary>A played clip ends on the next frame and then calls endEvent on the object's components.</summary>
    public class Animation : MonoBehaviour
    {
        public string endEvent;
        private int _endFrame = -1;

        /// <summary>
        /// The clip name is ignored and true is always returned, where Unity returns false for a
        /// clip it does not hold.
        /// </summary>
        public bool Play(string animation)
        {
            _endFrame = EngineLoop.frameCount + 1;
            return true;
        }

        private void Update()
        {
            if (_endFrame != -1 && EngineLoop.frameCount >= _endFrame)
            {
                _endFrame = -1;
                gameObject.SendMessage(endEvent);
            }
        }
    }

    /// <summary>Reads the local file of a file:// url at once.</summary>
    public class WWW
    {
        private readonly string _path;

        public WWW(string url)
        {
            _path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            // Read at once, so a missing file throws here, where Unity downloads over frames and
            // reports failures in the error property.
            bytes = File.ReadAllBytes(_path);
        }

        public byte[] bytes { get; private set; }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            return new AudioClip { name = Path.GetFileName(_path) };
        }

        public void Dispose()
        {
            bytes = null;
        }
    }

    public class AndroidJavaClass : IDisposable
    {
        private readonly Type _class;

        public AndroidJavaClass(string className)
        {
            _class = AppDomain.CurrentDomain.GetAssemblies().Select(var => var.GetType(className)).First(var => var != null);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            _class.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
        }

        public void Dispose()
        {
        }
    }
}
