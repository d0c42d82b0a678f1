// Stand-in for UnityEngine.Application, Debug and Resources: paths from settings, logs to the console, resources read from files.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                // Read from the GAME_DATA_PATH variable, else from a data folder under the working
                // directory, and created on every read; Unity gives a fixed per-platform user data
                // folder instead.
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get
            {
                // Read from the GAME_ASSETS_PATH variable, else the program's base folder; Unity
                // gives the project's Assets folder in the editor or the player's data folder in a
                // build.
                string path = Environment.GetEnvironmentVariable("GAME_ASSETS_PATH");
                if (string.IsNullOrEmpty(path)) path = AppContext.BaseDirectory;
                return path.TrimEnd('/', '\\');
            }
        }

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isFocused { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "stand-in"; } }

        /// <summary>
        /// Does nothing here, whereas Unity closes the running player.
        /// </summary>
        public static void Quit() { }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        static void Write(LogType type, string text, string stackTrace)
        {
            if (type == LogType.Log) Console.Out.WriteLine(text);
            else if (type == LogType.Warning) Console.Out.WriteLine("Warning: " + text);
            else Console.Error.WriteLine(text);
            Application.RaiseLog(text, stackTrace, type);
        }

        public static void Log(object message) { Write(LogType.Log, Text(message), Environment.StackTrace); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), Environment.StackTrace); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), Environment.StackTrace); }

        public static void LogException(Exception exception, Object context)
        {
            Console.Error.WriteLine(exception.ToString());
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            // Searches only the single Resources folder under dataPath, unlike Unity, which merges
            // every Resources folder of the project.
            string file = FindFile(path);
            return file == null ? null : Read(file, systemTypeInstance);
        }

        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir))
            {
                if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                if (Path.GetFileNameWithoutExtension(file) == name) return file;
            }
            return null;
        }

        // Text files come back as TextAsset; nothing else is read (no importer here).
        static Object Read(string file, Type type)
        {
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
    }
}
