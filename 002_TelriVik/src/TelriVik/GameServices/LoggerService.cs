/*
 * Builds log lines tagged with the calling file, member and line number and writes them to the
 * Unity console. Most levels also record the same text as a Sentry breadcrumb, so it travels with
 * later reported events. The levels differ in color, Unity LogType and side effects, and LogError
 * also sends a Sentry error message and shows a pop-up through GameManager.LogErrorManager.
 * InitializeService registers the instance with ServiceLocator, so it must run before any service
 * that fetches the logger from there. Packet logging shows a direction mark instead of caller
 * details, and the detailed packet variant prints only when the Unity logger is enabled in a debug
 * build.
 */
using System.IO;
using System.Runtime.CompilerServices;
using TelriVik.Core;
using Sentry;
using UnityEngine;
using LogType = UnityEngine.LogType;

namespace TelriVik.GameServices
{
    public class LoggerService : GameService
    {
        public bool EnableLogger;
        const string format = "<color={0}><b>[{1}.{2}:{3}]</b> {4}</color>";
        /// <summary>
        /// {1} appears twice, so the direction mark brackets the word: an incoming packet shows [v
        /// PACKET v], and {2} is the packet text.
        /// </summary>
        const string packetFormat = "<color={0}><b>[{1} PACKET {1}]</b> {2}</color>";
        const string packetDetailedFormat = "<color={0}><b>[{1} PACKET {1}]</b> {2}</color>\n - details below - \n{3}\n";
        /// <summary>
        /// Same layout as format, plus {5}, the detail text, which is printed on its own lines
        /// after a separator.
        /// </summary>
        const string detailedFormat = "<color={0}><b>[{1}.{2}:{3}]</b> {4}</color>\n - details below - \n{5}\n";
        /// <summary>
        /// Has no color tag; Log, LogWarning, LogError and LogException use it and rely on the
        /// LogType for console styling.
        /// </summary>
        const string genericFormat = "<b>[{0}.{1}:{2}]</b> {3}";
        /// <summary>
        /// Hex colors placed inside the rich-text color tag; for packets, LogPacket picks the
        /// incoming or outgoing color from isIncoming.
        /// </summary>
        const string colorInfo = "#16A2B8";
        const string colorAsyncInfo = "#027AFD";
        const string colorSuccess = "#28A744";
        const string colorAsyncSuccess = "#18b00b";
        const string colorWarning = "#FFC013";
        const string colorDanger = "#DD3545";
        const string colorPacketIncoming = "#ff7c75";
        const string colorPacketOutgoing = "#75efff";

        public override void InitializeService()
        {
            // Registering first lets services initialized afterwards get this logger from
            // ServiceLocator.
            ServiceLocator.Register<LoggerService>(this);
            // The assignment two lines below replaces this one, so after initialization the Unity
            // logger is off whatever EnableLogger holds.
            Debug.unityLogger.logEnabled = EnableLogger;
            _isServiceInitialized = true;
            Debug.unityLogger.logEnabled = false; // Deactivate Logs for MVP

            // With the Unity logger off, the console line is suppressed, but the Sentry breadcrumb
            // is still recorded because it does not go through Debug.
            LogSuccess($"{_serviceName} service is initialized!", this);

            base.InitializeService();
        }

        /// <summary>
        /// The compiler fills the three trailing parameters from the call site, so callers pass
        /// only the text and, optionally, a context object that Unity highlights when the console
        /// entry is selected. This plain variant adds no color and no breadcrumb.
        /// </summary>
        public void Log(string text, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            // Strips the directory and the extension, so a source ending in
            // GameServices/PlayerData.cs becomes PlayerData.
            string filename = Path.GetFileNameWithoutExtension(source);
            Debug.LogFormat(LogType.Log, LogOption.None, context, genericFormat, filename, caller, lineNumber, text);
        }

        public void LogInfo(string text, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            string filename = Path.GetFileNameWithoutExtension(source);

            // The breadcrumb gets the same markup string as the console, color tags included,
            // under the category logInfo.
            SentrySdk.AddBreadcrumb(string.Format(format, colorInfo, filename, caller, lineNumber, text), "logInfo");
            Debug.LogFormat(LogType.Log, LogOption.None, context, format, colorInfo, filename, caller, lineNumber, text);
        }

        /// <summary>
        /// Adds a detail block under the main line, and the breadcrumb stores the full text
        /// including the detail.
        /// </summary>
        public void LogDetailedInfo(string text, string detail, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            string filename = Path.GetFileNameWithoutExtension(source);

            SentrySdk.AddBreadcrumb(string.Format(detailedFormat, colorInfo, filename, caller, lineNumber, text, detail), "logDetailedInfo");
            Debug.LogFormat(LogType.Log, LogOption.None, context, detailedFormat, colorInfo, filename, caller, lineNumber, text, detail);
        }

        /// <summary>
        /// Same as LogInfo but with the async color and its own breadcrumb category.
        /// </summary>
        public void LogAsyncInfo(string text, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            string filename = Path.GetFileNameWithoutExtension(source);

            SentrySdk.AddBreadcrumb(string.Format(format, colorAsyncInfo, filename, caller, lineNumber, text), "logAsyncInfo");

            Debug.LogFormat(LogType.Log, LogOption.None, context, format, colorAsyncInfo, filename, caller, lineNumber, text);
        }

        public void LogDetailedAsyncInfo(string text, string detail, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            string filename = Path.GetFileNameWithoutExtension(source);

            SentrySdk.AddBreadcrumb(string.Format(detailedFormat, colorAsyncInfo, filename, caller, lineNumber, text, detail), "logDetailedAsyncInfo");
            Debug.LogFormat(LogType.Log, LogOption.None, context, detailedFormat, colorAsyncInfo, filename, caller, lineNumber, text, detail);
        }

        public void LogSuccess(string text, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            string filename = Path.GetFileNameWithoutExtension(source);

            SentrySdk.AddBreadcrumb(string.Format(format, colorSuccess, filename, caller, lineNumber, text), "logSuccess");

            Debug.LogFormat(LogType.Log, LogOption.None, context, format, colorSuccess, filename, caller, lineNumber, text);
        }

        /// <summary>
        /// Unlike the other success variants, this one records no Sentry breadcrumb and only writes
        /// to the console.
        /// </summary>
        public void LogDetailedSuccess(string text, string detail, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            string filename = Path.GetFileNameWithoutExtension(source);
            Debug.LogFormat(LogType.Log, LogOption.None, context, detailedFormat, colorSuccess, filename, caller, lineNumber, text, detail);
        }

        public void LogAsyncSuccess(string text, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            string filename = Path.GetFileNameWithoutExtension(source);
            SentrySdk.AddBreadcrumb(string.Format(format, colorAsyncSuccess, filename, caller, lineNumber, text), "logAsyncSuccess");

            Debug.LogFormat(LogType.Log, LogOption.None, context, format, colorAsyncSuccess, filename, caller, lineNumber, text);
        }

        public void LogDetailedAsyncSuccess(string text, string detail, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            string filename = Path.GetFileNameWithoutExtension(source);

            SentrySdk.AddBreadcrumb(string.Format(detailedFormat, colorAsyncSuccess, filename, caller, lineNumber, text, detail), "logDetailedAsyncSuccess");
            Debug.LogFormat(LogType.Log, LogOption.None, context, detailedFormat, colorAsyncSuccess, filename, caller, lineNumber, text, detail);
        }

        /// <summary>
        /// The breadcrumb is tagged with Warning level, while the console line uses the colorless
        /// generic format with LogType.Warning.
        /// </summary>
        public void LogWarning(string text, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            string filename = Path.GetFileNameWithoutExtension(source);

            SentrySdk.AddBreadcrumb(string.Format(genericFormat, filename, caller, lineNumber, text), "logWarning", null, null, BreadcrumbLevel.Warning);

            Debug.LogFormat(LogType.Warning, LogOption.None, context, genericFormat, filename, caller, lineNumber, text);
        }

        /// <summary>
        /// Builds the line once and sends it three ways: a Sentry message at Error level, an
        /// on-screen pop-up and the console. The first two still happen while the Unity logger is
        /// disabled.
        /// </summary>
        public void LogError(string text, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            string filename = Path.GetFileNameWithoutExtension(source);
            string logString = string.Format(genericFormat, filename, caller, lineNumber, text);
            SentrySdk.CaptureMessage(logString, SentryLevel.Error);
            GameManager.LogErrorManager.PopUpError(logString);
            Debug.LogFormat(LogType.Error, LogOption.None, context, genericFormat, filename, caller, lineNumber, text);
        }

        /// <summary>
        /// Writes to the console only, with LogType.Exception; nothing goes to Sentry here.
        /// </summary>
        public void LogException(string text, Object context = null, [CallerFilePath] string source = "", [CallerMemberName] string caller = "", [CallerLineNumber] int lineNumber = 0)
        {
            string filename = Path.GetFileNameWithoutExtension(source);

            Debug.LogFormat(LogType.Exception, LogOption.None, context, genericFormat, filename, caller, lineNumber, text);
        }

        /// <summary>
        /// Uses v for incoming and ^ for outgoing in place of caller details. It takes no
        /// caller-info parameters, so the line shows no source location.
        /// </summary>
        public void LogPacket(string text, bool isIncoming, Object context = null)
        {
            if (isIncoming)
            {
                Debug.LogFormat(LogType.Log, LogOption.None, context, packetFormat, colorPacketIncoming, "v", text);
                SentrySdk.AddBreadcrumb(string.Format(packetFormat, colorPacketIncoming, "v", text), "logDetailedAsyncSuccess");
            }
            else
            {
                Debug.LogFormat(LogType.Log, LogOption.None, context, packetFormat, colorPacketOutgoing, "^", text);
                SentrySdk.AddBreadcrumb(string.Format(packetFormat, colorPacketOutgoing, "^", text), "logDetailedAsyncSuccess");
            }
        }

        /// <summary>
        /// Both guards must pass before anything is printed: the Unity logger must be enabled and
        /// the build must be a debug build. Nothing is sent to Sentry.
        /// </summary>
        public void LogDetailedPacket(string text, bool isIncoming, string details, Object context = null)
        {
            if (!Debug.unityLogger.logEnabled)
            {
                return;
            }

            if (!Debug.isDebugBuild)
            {
                return;
            }

            if (isIncoming)
            {
                Debug.LogFormat(LogType.Log, LogOption.None, context, packetDetailedFormat, colorPacketIncoming, "v", text, details);
            }
            else
            {
                Debug.LogFormat(LogType.Log, LogOption.None, context, packetDetailedFormat, colorPacketOutgoing, "^", text, details);
            }
        }

        /// <summary>
        /// Shows the text in the error pop-up only, with no console output and no Sentry record.
        /// </summary>
        public void LogErrorPopUp(string text)
        {
            GameManager.LogErrorManager.PopUpError(text);
        }
    }
}
