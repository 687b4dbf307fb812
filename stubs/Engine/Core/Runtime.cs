// Stand-in for the Unity engine: Time (stand-in time, advanced by frames), Application, Screen,
// Input (touches set by tests) and Debug (console plus a readable list of messages).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;

        public static float deltaTime { get; private set; }
        public static float time => (float)s_Time;
        public static float realtimeSinceStartup => (float)s_Time;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            s_Time += dt;
        }

        internal static void Reset()
        {
            s_Time = 0;
            deltaTime = 0f;
            frameCount = 0;
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        static string Default(string path) => path.Replace('\\', '/').TrimEnd('/');

        public static string persistentDataPath { get; set; } = Default(Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent"));
        public static string streamingAssetsPath { get; set; } = Default(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
        public static string dataPath { get; set; } = Default(AppContext.BaseDirectory);
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only logs the URL, whereas Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed and settable here; Unity's Screen.width and height are read-only
        /// and report the real window.
        /// </summary>
        public static int width { get; set; } = 2001;
        public static int height { get; set; } = 1125;
    }

    public enum TouchPhase { Began, Moved }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] s_Touches = new Touch[0];

        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches
        {
            get => s_Touches;
            // Settable here so tests can supply touches; Unity's Input.touches is read-only.
            set => s_Touches = value ?? new Touch[0];
        }
        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
    }

    public static class Debug
    {
        // Stand-in only: every logged line, so tests can read what was logged.
        public static readonly List<string> messages = new List<string>();

        public static void Log(object message) => Write(Text(message), false);
        public static void LogWarning(object message) => Write(Text(message), true);
        public static void LogError(object message) => Write(Text(message), true);

        public static void LogException(Exception exception)
        {
            if (exception == null) { Write("Null", true); return; }
            Write(exception.GetType().Name + ": " + exception.Message, true);
            if (exception.StackTrace != null) Console.Error.WriteLine(exception.StackTrace);
        }

        static string Text(object message) => message == null ? "Null" : message.ToString();

        static void Write(string line, bool error)
        {
            lock (messages) messages.Add(line);
            if (error) Console.Error.WriteLine(line);
            else Console.WriteLine(line);
        }
    }
}
