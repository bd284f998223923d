// Stand-in for Unity's animation, sound, rendering, GUI, UI and Social members that the game calls,
// not Unity's code: nothing is drawn or heard; each keeps what it is asked, so a host can show it.
// Social is a sign-in service stand-in that never signs in.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default, Once, Loop }
    public enum QueueMode { CompleteOthers, PlayNow }

    public class AnimationState
    {
        public WrapMode wrapMode;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        // What it was asked to play, in order; "Stop" where it was stopped.
        public readonly List<string> played = new List<string>();
        public WrapMode wrapMode;

        public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : states[name] = new AnimationState();
        public bool Play(string animation) { played.Add(animation); return true; }
        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers) { played.Add(animation); return this[animation]; }
        public void CrossFade(string animation) => played.Add(animation);
        public void Stop() => played.Add("Stop");
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
        public bool LoadAudioData() => true;
    }

    public class AudioSource : Behaviour
    {
        float startTime;
        bool playing;
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying => playing && clip != null && (loop || Time.time - startTime < clip.length);
        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() => playing = false;
    }

    public class Material : Object { }

    public class SkinnedMeshRenderer : Component
    {
        public Material material;
    }

    public static class GUI
    {
        // The strings of the current frame's OnGUI calls.
        public static readonly List<string> lines = new List<string>();
        public static void Box(Rect position, string text) => lines.Add(text);
        public static void Label(Rect position, string text) => lines.Add(text);
    }

    public class LocalUser
    {
        public bool authenticated => false;
        public void Authenticate(Action<bool> callback) => callback(false);
    }

    public static class Social
    {
        public static LocalUser localUser { get; } = new LocalUser();
        public static void ReportScore(long score, string board, Action<bool> callback) => callback(false);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color;
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }
}
