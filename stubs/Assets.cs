// Stand-in for UnityEngine (Unity engine): textures, sprites, audio, camera and renderers. No pixels
// are decoded, no sound is played, nothing is drawn. Not the real engine.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Keeps the size from a PNG header; the pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P') return data != null;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class AudioClip : Object { }

    // Records the calls only: isPlaying is true after Play until Stop.
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool isPlaying => playing;

        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public class Camera : Behaviour
    {
        // The first enabled Camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.objects.ToArray())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (var c in go.components)
                        if (c is Camera cam && cam.enabled) return cam;
                }
                return null;
            }
        }
    }

    public class Renderer : Component { }

    public class CanvasRenderer : Component { }
}
