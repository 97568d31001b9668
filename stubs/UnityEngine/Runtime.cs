// Stand-in for the Unity 4 engine (UnityEngine): time, input, screen, immediate GUI, logging, gizmos and levels.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return 1f / 60; } }
        public static float time { get; internal set; }
    }

    public enum KeyCode { Return, KeypadEnter, F2, W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift, RightShift }

    /// <summary>What the host set for this frame.</summary>
    public static class Input
    {
        public static bool GetKey(KeyCode key) { return Engine.keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key) && !Engine.lastKeys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.mouseDown; }
        public static float GetAxis(string axisName) { return axisName == "Mouse X" ? Engine.mouseX : 0; }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 800; } }
        public static bool showCursor = true;
        public static bool lockCursor;
    }

    public enum EventType { Repaint }

    /// <summary>OnGUI runs once a frame, as the repaint.</summary>
    public class Event
    {
        public static Event current { get; } = new Event();
        public EventType type { get { return EventType.Repaint; } }
    }

    public static class GUI
    {
        /// <summary>True when the host clicked inside the button this frame.</summary>
        public static bool Button(Rect position, string text)
        {
            Engine.drawn.Add("Button " + position + " " + text);
            return Engine.guiClick.HasValue && position.Contains(Engine.guiClick.Value);
        }

        public static void Label(Rect position, string text) { Engine.drawn.Add("Label " + position + " " + text); }
        public static void DrawTexture(Rect position, Texture image) { Engine.drawn.Add("Texture " + position + " " + image.name); }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
            Engine.logs.Add(message.ToString());
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireCube(Vector3 center, Vector3 size) { Engine.gizmos.Add("WireCube " + center + " " + size + " " + color); }
    }

    public static class Application
    {
        /// <summary>The level is laid out at the end of this frame.</summary>
        public static void LoadLevel(string name) { Engine.nextLevel = name; }
    }
}
