// Stand-in for the Unity engine, not Unity itself: its values, services and player loop. The window is stubs/user32.c's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static Color white => new Color(1, 1, 1);

        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    }

    public struct Resolution
    {
        public int width, height;
    }

    public class Sprite : Object { }

    public class AudioSource : Behaviour { }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds) { }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        [DllImport("user32.dll")]
        static extern IntPtr GetActiveWindow();
        [DllImport("user32.dll")]
        static extern bool GetWindowRect(IntPtr window, int[] rect);
        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr window, IntPtr insertAfter, int x, int y, int cx, int cy, uint flags);

        public static int width => WindowSize(0);
        public static int height => WindowSize(1);
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };

        // SWP_NOMOVE | SWP_NOZORDER
        public static void SetResolution(int width, int height, bool fullscreen) => SetWindowPos(GetActiveWindow(), IntPtr.Zero, 0, 0, width, height, 0x6);

        static int WindowSize(int axis)
        {
            var rect = new int[4];
            GetWindowRect(GetActiveWindow(), rect);
            return rect[axis + 2] - rect[axis];
        }
    }

    public static class Application
    {
        public static string dataPath => Environment.CurrentDirectory + "/IRwin Remote Control_Data";
        public static string productName => "IRwin Remote Control";

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> strings = new Dictionary<string, string>();

        public static string GetString(string key) => strings.GetValueOrDefault(key, "");

        public static void SetString(string key, string value) => strings[key] = value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Player
    {
        internal static List<(MonoBehaviour behaviour, string methodName, float time)> invokes = new List<(MonoBehaviour, string, float)>();

        public static void RunFrame(float seconds)
        {
            Time.deltaTime = seconds;
            var behaviours = ActiveBehaviours();
            foreach (var behaviour in behaviours.Where(b => !b.started && b.enabled))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.started && b.enabled))
            {
                behaviour.Call("Update");
            }
            foreach (var invocation in invokes.Where(i => i.time <= Time.time + seconds).ToList())
            {
                invokes.Remove(invocation);
                invocation.behaviour.Call(invocation.methodName);
            }
            Time.time += seconds;
        }

        public static void Quit() => ActiveBehaviours().ForEach(b => b.Call("OnDisable"));

        static List<MonoBehaviour> ActiveBehaviours() => GameObject.AllActive().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
    }
}

namespace UnityEngine.Networking { }
