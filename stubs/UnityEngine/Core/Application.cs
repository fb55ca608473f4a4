// Stand-in for UnityEngine.Application (Unity engine): scene loading through the builders that Player
// registers with Engine.RegisterScene, persistentDataPath in the folder named by SOV_DATA (default ./userdata).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Path.GetFullPath(Environment.GetEnvironmentVariable("SOV_DATA") ?? "userdata");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static NetworkReachability internetReachability
        {
            // These values are fixed here; Unity reports the device's actual network state and
            // language.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static void LoadLevel(string name)
        {
            Engine.QueueLoad(name, false);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Engine.QueueLoad(name, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            Engine.QueueLoad(name, true);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return Engine.QueueLoad(name, true);
        }

        public static void OpenURL(string url)
        {
            // This only logs here; Unity opens the link, and CaptureScreenshot writes an image
            // file.
            Debug.Log("OpenURL: " + url);
        }

        public static void CaptureScreenshot(string filename)
        {
            Debug.Log("CaptureScreenshot: " + filename);
        }
    }
}
