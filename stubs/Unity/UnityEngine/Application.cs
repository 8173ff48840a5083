// Stand-in for Unity: UnityEngine.Application and RuntimePlatform (only what the game calls).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        // The folder in TELRIVIK_DATA, else ~/.telrivik; created on first use.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("TELRIVIK_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".telrivik");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Nothing is opened: the stand-in only logs the address.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            QuitRequested = true;
        }

        // Stand-in API (not Unity's): set once Quit() has been called; the Player stops its loop then.
        public static bool QuitRequested { get; private set; }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17
    }
}
