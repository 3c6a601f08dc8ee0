// Stand-in for the Unity engine (not the real engine): audio. Nothing is heard; a played clip is
// logged and its playback position runs on game time.
using System;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>The length comes from the WAV header: data bytes over bytes per second.</summary>
        internal static AudioClip FromWav(byte[] b)
        {
            int channels = BitConverter.ToInt16(b, 22);
            int sampleRate = BitConverter.ToInt32(b, 24);
            int bits = BitConverter.ToInt16(b, 34);
            int at = 12;
            while (Encoding.ASCII.GetString(b, at, 4) != "data") at += 8 + BitConverter.ToInt32(b, at + 4);
            return new AudioClip { length = BitConverter.ToInt32(b, at + 4) / (float)(sampleRate * channels * bits / 8) };
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public float time;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            Debug.Log("Sound: " + clip.name + (AudioListener.volume * volume == 0 ? " (muted)" : ""));
            isPlaying = true;
            if (!Engine.Playing.Contains(this)) Engine.Playing.Add(this);
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
            Engine.Playing.Remove(this);
        }

        internal void Advance(float step)
        {
            if (_destroyed) { Engine.Playing.Remove(this); return; }
            time += step * pitch;
            if (time >= clip.length || time < 0)
            {
                if (loop) time = pitch < 0 ? clip.length : 0;
                else Stop();
            }
        }
    }
}
