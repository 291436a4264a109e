// Stand-in for the Unity engine's device services: Screen, SystemInfo, Handheld, Caching, Input, KeyCode,
// TouchScreenKeyboard. A desktop host with no screen, finger or vibrator; the host types on the on-screen keyboard.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi => 96f;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.VersionString;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        // Stable for one machine and user: a hash of their names.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    // No movie player and no vibrator: a movie is not played (false), a vibration does nothing.
    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) => false;
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => false;
        public static bool PlayFullScreenMovie(string path, Color bgColor) => false;
        public static bool PlayFullScreenMovie(string path) => false;
        public static void Vibrate() { }
    }

    // The download cache is always usable (there is nothing to prepare).
    public static class Caching
    {
        public static bool ready => true;
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324 }

    // No mouse, finger or tilt: nothing is pressed, no touches, the pointer rests at the origin. A key is down only
    // for the one frame after the host presses it (PressKey).
    public static class Input
    {
        static KeyCode s_Pressed = KeyCode.None;
        static int s_PressedFrame = -1;

        /// <summary>Host entry: the key goes down in the next frame and up after it.</summary>
        public static void PressKey(KeyCode key)
        {
            s_Pressed = key;
            s_PressedFrame = Time.frameCount + 1;
        }

        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        public static Vector3 acceleration => Vector3.zero;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == s_Pressed && Time.frameCount == s_PressedFrame;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

    // The on-screen keyboard: an opened keyboard stays up (active, not done) until the user types on it; the host
    // types through Type, which confirms the text and closes the keyboard.
    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard s_Open;
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; private set; }

        TouchScreenKeyboard(string text) { this.text = text ?? string.Empty; active = true; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true,
            bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            if (s_Open != null) s_Open.active = false;
            return s_Open = new TouchScreenKeyboard(text);
        }

        /// <summary>Host entry: the user types text on the open keyboard and confirms it. False when no keyboard is up.</summary>
        public static bool Type(string typed)
        {
            TouchScreenKeyboard k = s_Open;
            s_Open = null;
            if (k == null || !k.active) return false;
            k.text = typed ?? string.Empty;
            k.done = true;
            k.active = false;
            return true;
        }
    }
}
