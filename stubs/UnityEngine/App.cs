// Stand-in for Unity (UnityEngine): not the engine; Application, Debug, Time, Screen, QualitySettings, Cursor, PlayerPrefs, SystemInfo:
// the state the game sets and reads, with time advanced by EngineLoop.Step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>Stub-only: the URLs OpenURL was asked to open (nothing is opened).</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static string companyName { get; set; } = "DefaultCompany";
        public static string productName { get; set; } = "Game";
        public static string version { get; set; } = "1.0";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        static string Dir(string env, Func<string> fallback)
        {
            var p = Environment.GetEnvironmentVariable(env);
            if (string.IsNullOrEmpty(p)) p = fallback();
            Directory.CreateDirectory(p);
            return p;
        }
        /// <summary>
        /// Unlike Unity, which uses AppData\LocalLow on Windows and Library/Application Support on
        /// macOS, this stub creates and uses the ~/.config/unity3d/company/product path on every
        /// platform, and an environment variable can replace it.
        /// </summary>
        public static string persistentDataPath => Dir("UNITY_PERSISTENT_DATA_PATH",
            () => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName));
        public static string temporaryCachePath => Dir("UNITY_TEMP_CACHE_PATH", () => Path.Combine(Path.GetTempPath(), companyName, productName));

        /// <summary>
        /// Unity shuts the player down, but this only sets EngineLoop.QuitRequested and nothing
        /// exits here.
        /// </summary>
        public static void Quit() => EngineLoop.QuitRequested = true;
        public static void OpenURL(string url) => OpenedURLs.Add(url);

        internal static void ResetState() { targetFrameRate = -1; runInBackground = false; OpenedURLs.Clear(); }

        [ThreadStatic] static bool emitting;
        internal static void Emit(string condition, string stackTrace, LogType type)
        {
            if (emitting) return;   // a handler that logs does not call the handlers again
            emitting = true;
            try
            {
                // logMessageReceived hears the main thread only, as in Unity
                foreach (var handlers in new[] { logMessageReceivedThreaded, Environment.CurrentManagedThreadId == EngineLoop.mainThread ? logMessageReceived : null })
                    if (handlers != null)
                        foreach (LogCallback h in handlers.GetInvocationList())
                        {
                            try { h(condition, stackTrace, type); }
                            catch (Exception ex) { Console.Error.WriteLine("Exception in a log callback: " + ex); }
                        }
            }
            finally { emitting = false; }
        }
    }

    public static class Debug
    {
        static void Write(LogType type, object message, string stackTrace = null)
        {
            string text = message is null ? "Null" : message.ToString();
            if (type == LogType.Log) Console.Out.WriteLine(text);
            else Console.Error.WriteLine(type == LogType.Exception && !string.IsNullOrEmpty(stackTrace) ? $"[{type}] {text}\n{stackTrace}" : $"[{type}] {text}");
            Application.Emit(text, stackTrace ?? (type == LogType.Log || type == LogType.Warning ? "" : Environment.StackTrace), type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception, Object context = null) =>
            Write(LogType.Exception, $"{exception.GetType().FullName}: {exception.Message}", exception.StackTrace ?? "");
        // a scene-view gizmo: nothing is drawn in a player
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        // a release player, not a development build
        public static bool isDebugBuild => false;
    }

    public static class Time
    {
        static float dt, fixedTime;
        internal static bool inFixedStep;
        public static float time { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : dt;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float realDelta)
        {
            unscaledTime += realDelta;
            unscaledDeltaTime = realDelta;
            dt = realDelta * timeScale;
            time += dt;
            frameCount++;
        }
        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0 || fixedTime + fixedDeltaTime > time + 1e-5f) return false;
            fixedTime += fixedDeltaTime;
            return inFixedStep = true;
        }
        internal static void ResetState() { dt = fixedTime = time = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; inFixedStep = false; }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        static int w, h;
        static Resolution desktop;
        static Screen() => ResetState();
        internal static void ResetState()
        {
            resolutions = new[] { R(800, 600), R(1024, 768), R(1280, 720), R(1366, 768), R(1600, 900), R(1920, 1080) };
            desktop = R(1920, 1080);
            w = desktop.width; h = desktop.height; fullScreen = true;
        }
        static Resolution R(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };

        public static int width => w;
        public static int height => h;
        public static bool fullScreen { get; set; }
        /// <summary>The modes the display offers, smallest first (settable by the host/tests).</summary>
        public static Resolution[] resolutions { get; set; }
        // as in Unity: the screen mode in full screen, the desktop's in a window
        public static Resolution currentResolution => fullScreen ? R(w, h) : desktop;
        /// <summary>
        /// Width, height and fullScreen change at once in this stub, whereas Unity applies the
        /// switch only after the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; fullScreen = fullscreen; }
        /// <summary>
        /// preferredRefreshRate is ignored, so currentResolution still reports 60Hz, whereas Unity
        /// tries to use the requested rate.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
    }

    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

    public static class QualitySettings
    {
        static int level;
        static QualitySettings() => ResetState();
        internal static void ResetState()
        {
            level = 2; vSyncCount = 1; antiAliasing = 0; shadowDistance = 50f;
            shadowResolution = ShadowResolution.Medium; anisotropicFiltering = AnisotropicFiltering.Enable;
        }
        // the game's quality levels (its comments map Low, Good, Beautiful and Ultra to 0-3)
        public static string[] names => new[] { "Low", "Good", "Beautiful", "Ultra" };
        public static int GetQualityLevel() => level;
        /// <summary>
        /// Only the index is stored and applyExpensiveChanges is ignored, so vSyncCount,
        /// antiAliasing and the shadow settings keep their values, whereas Unity loads the chosen
        /// level's settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static float shadowDistance { get; set; }
        public static ShadowResolution shadowResolution { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        /// <summary>Stub-only: the texture and hotspot last given to SetCursor.</summary>
        public static Texture2D currentTexture { get; private set; }
        public static Vector2 currentHotspot { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { currentTexture = texture; currentHotspot = hotspot; }
        internal static void ResetState() { visible = true; currentTexture = null; currentHotspot = default; }
    }

    // Kept as JSON in <persistentDataPath>/PlayerPrefs.json, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                try { values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : null; }
                catch (JsonException) { values = null; }
                return values ?? (values = new Dictionary<string, string>());
            }
        }
        internal static void ResetState() => values = null;

        static void Set(string key, string tagged) { Values[key] = tagged; Save(); }
        static string Get(string key, char type) => Values.TryGetValue(key, out var v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum NPOTSupport { None = 0, Restricted = 1, Full = 2 }
    [Flags] public enum CopyTextureSupport { None = 0, Basic = 1, Copy3D = 2, DifferentTypes = 4, TextureToRT = 8, RTToTexture = 16 }

    // The machine as .NET sees it; there is no graphics device (Unity's -nographics "Null Device").
    public static class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription;
        /// <summary>
        /// This gives the architecture name, such as X64, where Unity gives the processor's model
        /// string.
        /// </summary>
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// This is always 0 here, where Unity reports the clock speed in MHz.
        /// </summary>
        public static int processorFrequency => 0;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string deviceModel => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "";
        public static int graphicsDeviceVendorID => 0;
        public static int graphicsDeviceID => 0;
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static int graphicsMemorySize => 0;
        public static bool graphicsMultiThreaded => false;
        public static int graphicsShaderLevel => 0;
        public static int maxTextureSize => 0;
        public static NPOTSupport npotSupport => NPOTSupport.None;
        public static CopyTextureSupport copyTextureSupport => CopyTextureSupport.None;
        public static int supportedRenderTargetCount => 0;
        public static bool supportsRenderTextures => false;
        public static bool supportsShadows => false;
        public static bool supportsStencil => false;
        public static bool supportsSparseTextures => false;
        public static bool supportsRawShadowDepthSampling => false;
        public static bool supportsInstancing => false;
        public static bool supportsImageEffects => false;
        public static bool supportsComputeShaders => false;
        public static bool supportsAudio => false;
        public static bool supports2DArrayTextures => false;
        public static bool supports3DTextures => false;
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, OpenGLCore = 17, Vulkan = 21 }
}
