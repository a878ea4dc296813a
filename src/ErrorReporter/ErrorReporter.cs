/*
 * Captures Unity log messages, turns each enabled one into an ErrorReport, and delivers it in one
 * or two ways, chosen by the inspector flags: a form posted to a web server, or an SMTP e-mail
 * with a JPG screenshot attached. Awake hooks the log callback, deletes leftover screenshot files
 * and resends the reports found in the on-disk cache. LogMessageReceived chooses the channels, and
 * SendData starts the server coroutine. For e-mail, SendData starts a screenshot coroutine whose
 * completion calls EmailLogMessage. A delivery that fails comes back through AddErrorToCache,
 * which rewrites the whole cache file under a lock so that the next Awake can retry it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ErrorReporter
{
    public class ErrorReporter : MonoBehaviour
    {
        /// <summary>
        /// GetImageAttachment and ClearTempScreenshots both use this prefix. At startup, only .jpg
        /// files whose names contain it are deleted.
        /// </summary>
        const string screenshotNamePrefix = "Bug-Report-Screenshot-";

        /// <summary>
        /// Holds one flag per LogType, matched by position against _availableLogTypes. Both come
        /// from Enum.GetValues, so index i enables the i-th value in that order, and the array must
        /// keep that length.
        /// </summary>
        public bool[] EnabledLogTypes = new bool[Enum.GetValues(typeof(LogType)).Length];
        public bool EnableLogs = true;

        public bool EnableCache = true;
        /// <summary>
        /// TimeSpan.Parse reads this each time a report time is formatted, so it must stay in
        /// TimeSpan text form. For example, "02:00:00" turns a UTC time of 10:00 into 12:00. The
        /// default is zero.
        /// </summary>
        public string TimeZoneOffset = new TimeSpan().ToString();
        /// <summary>
        /// A file name under Application.persistentDataPath. The whole cache list is written to it
        /// on every change.
        /// </summary>
        public string CacheSaveLocation = "errorCache.ers";

        public bool SendDataFromEditor = false;

        public bool EnableDontDestroyOnLoad = true;

        /// <summary>
        /// The longest allowed screenshot side, in pixels. Larger captures are scaled down to it
        /// and keep their aspect ratio.
        /// </summary>
        public int maxScreenshotSize = 800;
        /// <summary>
        /// JPG quality passed to EncodeToJPG.
        /// </summary>
        public int screenshotQuality = 50;

        public bool EnableSendToServer = false;

        public string ServerURL = "http://yourwebsite.com/errorreporter.php";
        public string ConnectionKey = "YOUR_CONNECTION_KEY";

        public bool EnableSendEmail = false;

        public string FromEmailAddress;
        public string ToEmailAddress;

        public string EmailSMTPClient;

        public int EmailPort;
        public string EmailUserName;
        public string EmailPassword;
        public bool EmailEnableSSL;

        public string EmailSubject;
        public string EmailBody;

        /// <summary>
        /// Reports waiting to be resent. Awake loads the list and AddErrorToCache changes it under
        /// _lockObject.
        /// </summary>
        List<ErrorReport> _errorCache;
        LogType[] _availableLogTypes = (LogType[])Enum.GetValues(typeof(LogType));
        string _persistentDataPath;

        /// <summary>
        /// The lock is static, so every reporter instance shares it.
        /// </summary>
        static readonly object _lockObject = new object();

        void Awake()
        {
            // Keeps the reporter, and with it the log subscription, alive across scene loads.
            if (EnableDontDestroyOnLoad)
                DontDestroyOnLoad(this);

            _persistentDataPath = Application.persistentDataPath;

            // The cache is loaded even when EnableCache is off. A missing file gives an empty
            // list.
            _errorCache = ListSaver.Load<ErrorReport>(_persistentDataPath + "/" + CacheSaveLocation);

            // The handler starts coroutines and reads scene state, so it is attached to the
            // main-thread variant. Cache writes still take a lock for the e-mail callback.
            Application.logMessageReceived += LogMessageReceived;

            // Removes screenshot files written for e-mails in earlier runs.
            ClearTempScreenshots();

            if (EnableCache && _errorCache.Count > 0)
            {
                if (EnableLogs)
                    Debug.Log("Found cached errors. Sending them now!");

                // make copy of errors because the reports will be deleted
                // when the errors are send and failed again
                var errors = _errorCache.GetRange(0, _errorCache.Count);

                // clear error list so only failed errors will be included
                _errorCache.Clear();
                // Writing the cleared list straight away means the file holds only the reports
                // that fail again, even if the game stops before the resends finish.
                ListSaver.Save(_persistentDataPath + "/" + CacheSaveLocation, _errorCache);

                foreach (ErrorReport error in errors)
                {
                    // Cached reports pass the same gates as live ones. In the editor without
                    // SendDataFromEditor, or when their log type is now disabled, they are neither
                    // sent nor written back.
                    SendData(error);
                }

            }
        }

        void OnDestroy()
        {
            // Unhooks the static log event so a destroyed reporter is not called back.
            Application.logMessageReceived -= LogMessageReceived;
        }

        void LogMessageReceived(string logString, string stackTrace, LogType type)
        {
            if (!LogTypeEnabled(type))
                return;

            // The time is stored in UTC. TimeZoneOffset is applied only when the time is formatted
            // for the server or the e-mail.
            ErrorReport errorReport = new ErrorReport(logString, stackTrace, type, DateTime.UtcNow, ErrorReport.NeedsToBeSendTo.Both);

            // when the default value is used and it can only be send
            // to 1 type it is changed
            if (EnableSendToServer && !EnableSendEmail)
            {
                errorReport.needsToBeSendTo = ErrorReport.NeedsToBeSendTo.Server;
            }
            else if (EnableSendEmail && !EnableSendToServer)
            {
                errorReport.needsToBeSendTo = ErrorReport.NeedsToBeSendTo.Email;
                // Fills the scene, player and character fields that the e-mail body placeholders
                // use. With any other channel setting, those fields are not filled here.
                SetGameInfo(ref errorReport);

            }

            // With neither channel enabled, the target stays Both and SendData starts nothing.
            SendData(errorReport);
        }
				
		/// <summary>
		/// Stack traces already handed to the e-mail path during this component's lifetime. A later
		/// report with the same stack trace is not e-mailed again, even if the first send failed.
		/// </summary>
		private List<string> oldStackTrace = new List<string>();
		private void SendData(ErrorReport report)
        {
            // Cached reports come here from Awake without passing LogMessageReceived, which is why
            // the log type is checked again.
            if ((Application.isEditor && !SendDataFromEditor) || !LogTypeEnabled(report.type))
                return;

            if (report.stackTrace == string.Empty)
            {
                if (EnableLogs)
                    Debug.Log("No stack trace could be found, so we're getting one from Enviroment");

                // Environment.StackTrace is the current managed call stack, so it also contains
                // the frames of this reporter.
                report.stackTrace = Environment.StackTrace;
            }

            if (EnableSendToServer)
            {
                if (report.needsToBeSendTo == ErrorReport.NeedsToBeSendTo.Both ||
                    report.needsToBeSendTo == ErrorReport.NeedsToBeSendTo.Server)
                {
						// The server and e-mail checks are independent, so a Both report starts
						// both deliveries.
						StartCoroutine(SendLogMessageToServer(report));
				}
			}

            if (EnableSendEmail)
            {
                if (report.needsToBeSendTo == ErrorReport.NeedsToBeSendTo.Both ||
                    report.needsToBeSendTo == ErrorReport.NeedsToBeSendTo.Email)
                {
					if (!oldStackTrace.Contains(report.stackTrace))
					{
						// A cached report may already carry a screenshot, so only reports without
						// one wait for a capture.
						if (report.screenshot != null)
						{
							EmailLogMessage(report);
						}
						else
						{
							// The first callback stores the JPG bytes and the second runs after
							// it, so EmailLogMessage sees the screenshot.
							StartCoroutine(TakeScreenshot((byte[] shot) =>
						        {
									report.screenshot = shot;
								},() =>
									{
										EmailLogMessage(report);
									}));
						}
						// The stack trace is recorded as soon as sending starts, not when the send
						// succeeds.
						oldStackTrace.Add(report.stackTrace);
					}
                }
            }
        }
	
		/// <summary>
		/// Waits for the end of the frame so that ReadPixels copies a fully rendered screen. It
		/// then reads the whole screen into an RGB24 texture, scales it if either side exceeds
		/// maxScreenshotSize, encodes it as JPG, and hands the bytes to AssignScreenshot before it
		/// calls CallBack.
		/// </summary>
		IEnumerator TakeScreenshot(System.Action<byte[]> AssignScreenshot, System.Action CallBack = null)
        {
            yield return new WaitForEndOfFrame();
            Texture2D shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            Rect rect = new Rect(0f, 0f, shot.width, shot.height);
            shot.ReadPixels(rect, 0, 0, false);
            // check MaxScreenshotSize and if needed scale screenshot
            if (shot.width > maxScreenshotSize || shot.height > maxScreenshotSize)
            {
                int width = shot.width;
                int height = shot.height;

                ScaleDownWidthAndHeight(ref width, ref height, maxScreenshotSize);
                TextureScale.Bilinear(shot, width, height);
            }

            byte[] image = shot.EncodeToJPG(screenshotQuality);

            AssignScreenshot(image);

            if (CallBack != null)
                CallBack();

        }

        /// <summary>
        /// Shrinks the longer side to maxSize and the other side by the same ratio, then truncates
        /// both to int. For 1600x900 with maxSize 800: scaleWidth = 800, scaleHeight = 900 / (1600
        /// / 800) = 450, giving 800x450. Square images take the else branch.
        /// </summary>
        void ScaleDownWidthAndHeight(ref int width, ref int height, int maxSize)
        {
            float scaleWidth;
            float scaleHeight;

            if (width > height)
            {
                scaleWidth = width - maxSize;
                scaleHeight = height / (width / scaleWidth);
            }
            else
            {
                scaleHeight = height - maxSize;
                scaleWidth = width / (height / scaleHeight);
            }

            width = (int)(width - scaleWidth);
            height = (int)(height - scaleHeight);
        }

        /// <summary>
        /// Posts the report as form fields and waits for the response. A transport error or any
        /// non-empty response body counts as a failure and caches the report, so only an empty body
        /// means success.
        /// </summary>
        IEnumerator SendLogMessageToServer(ErrorReport report)
        {
            WWWForm form = new WWWForm();
            form.AddField("connectionKey", ConnectionKey);
            form.AddField("logString", report.logString);
            form.AddField("stackTrace", report.stackTrace);
            form.AddField("type", report.type.ToString());
            form.AddField("version", Application.version);
            form.AddField("platform", Application.platform.ToString());
            // The UTC time plus TimeZoneOffset, formatted with the current culture.
            form.AddField("dateTime", (report.dateTime + TimeSpan.Parse(TimeZoneOffset)).ToString());

            WWW w = new WWW(ServerURL, form);
            yield return w;
            if (w.error != null)
            {
                if (EnableLogs)
                    Debug.Log(w.error);

                AddErrorToCache(report);
            }
            else if (w.text != string.Empty)
            {
                if (EnableLogs)
                    Debug.Log(w.text);
				
                AddErrorToCache(report);
            }
            else
            {
                if (EnableLogs)
                    Debug.Log("Error report successfully send to the server.");
            }

            w.Dispose();
        }
		
        void EmailLogMessage(ErrorReport errorReport)
        {
            try
            {
                // Sets the check for the whole process: a server certificate is accepted only when
                // there are no SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback = (object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

                MailMessage mail = new MailMessage();

                SmtpClient smtpClient = new SmtpClient(EmailSMTPClient);

                mail.From = new MailAddress(FromEmailAddress);
                mail.To.Add(new MailAddress(ToEmailAddress));

                // The body is HTML, which is why ReplaceEmailBodyVariables turns newlines into
                // <br>.
                mail.IsBodyHtml = true;

                mail.Subject = ReplaceEmailSubjectVariables(EmailSubject);
                mail.Body = ReplaceEmailBodyVariables(EmailBody, errorReport);

                if (errorReport.screenshot != null)
                {
                    mail.Attachments.Add(GetImageAttachment(errorReport.screenshot));
                }

                smtpClient.Port = EmailPort;
                smtpClient.EnableSsl = EmailEnableSSL;
                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;

                smtpClient.UseDefaultCredentials = false;
                smtpClient.Credentials = new NetworkCredential(EmailUserName, EmailPassword) as ICredentialsByHost;

                smtpClient.SendCompleted += EmailHasBeenSent;

                // The report goes in as user state so that EmailHasBeenSent can cache it if the
                // asynchronous send fails. Exceptions thrown before the send starts go to the
                // catch below, which also caches the report.
                smtpClient.SendAsync(mail, errorReport);
            }
            catch (Exception e)
            {
                if (EnableLogs)
                    Debug.Log(e.Message);

                AddErrorToCache(errorReport);
            }
        }

        /// <summary>
        /// Writes the JPG to Application.temporaryCachePath under a name ending in a UTC timestamp
        /// with milliseconds, then attaches the file by path. The file stays there until
        /// ClearTempScreenshots runs in a later Awake.
        /// </summary>
        Attachment GetImageAttachment(byte[] image)
        {
            string fileName = string.Format("{0}/{1}{2}.jpg", Application.temporaryCachePath, screenshotNamePrefix, DateTime.UtcNow.ToString("yyyy-MM-dd-HH-mm-ss-fff"));

            FileStream fs = File.OpenWrite(fileName);
            BinaryWriter bw = new BinaryWriter(fs);
            bw.Write(image);
            bw.Close();
            fs.Close();

            return new Attachment(fileName);
        }

        string ReplaceEmailSubjectVariables(string input)
        {
            input = input.Replace("{an}", Application.productName);
            // The subject and body take {version} from Global.gameVersion, while the server form
            // sends Application.version.
            input = input.Replace("{version}", Global.gameVersion);
            input = input.Replace("{platform}", Application.platform.ToString());
            input = input.Replace("{operatingSystem}", SystemInfo.operatingSystem);
            
            return input;
        }

        /// <summary>
        /// Replaces every occurrence of each placeholder. The scene, player and character fields
        /// hold game details only when SetGameInfo ran, which happens for e-mail-only reports.
        /// </summary>
        string ReplaceEmailBodyVariables(string input, ErrorReport errorReport)
        {
            input = input.Replace("{an}", Application.productName);
            input = input.Replace("{log}", errorReport.logString);
            input = input.Replace("{stack}", errorReport.stackTrace);
            input = input.Replace("{type}", errorReport.type.ToString());
            input = input.Replace("{time}", (errorReport.dateTime + TimeSpan.Parse(TimeZoneOffset)).ToString());
            input = input.Replace("{version}", Global.gameVersion);
            input = input.Replace("{platform}", Application.platform.ToString());
            input = input.Replace("{graphicsDeviceName}", SystemInfo.graphicsDeviceName);
            input = input.Replace("{graphicsDeviceType}", SystemInfo.graphicsDeviceType.ToString());
            input = input.Replace("{graphicsDeviceVersion}", SystemInfo.graphicsDeviceVersion);
            input = input.Replace("{graphicsDeviceVendor}", SystemInfo.graphicsDeviceVendor);
            input = input.Replace("{graphicsMemorySize}", SystemInfo.graphicsMemorySize.ToString());
            input = input.Replace("{operatingSystem}", SystemInfo.operatingSystem);
            input = input.Replace("{processorType}", SystemInfo.processorType);
            input = input.Replace("{processorFrequency}", SystemInfo.processorFrequency.ToString());
			
            input = input.Replace("{gameLanguage}", I2.Loc.LocalizationManager.CurrentLanguage);
			
            input = input.Replace("{gameScene}", errorReport.activeScene);
            input = input.Replace("{dungeonLevel}", errorReport.dungeonLevel);
            input = input.Replace("{dungeonObjective}", errorReport.dungeonObjective);
			
            input = input.Replace("{currentPlayer}", errorReport.player);
            input = input.Replace("{currentPlayerSkill}", errorReport.playerSkill);
            input = input.Replace("{currentPlayerTarget}", errorReport.playerTarget);
			
            input = input.Replace("{currentCharacter}", errorReport.currentCharacter);
            input = input.Replace("{currentCharacterSkill}", errorReport.currentCharacterSkill);
            input = input.Replace("{currentCharacterTarget}", errorReport.currentCharacterTarget);
			
            input = input.Replace("{currentPlayerInCombat}", errorReport.playerInCombat);
            
            // This runs last, so newlines inside the inserted log and stack text also become line
            // breaks in the HTML body.
            input = Regex.Replace(input, @"\n", "<br>");
            
            return input;
        }

        #region Game Info
        /// <summary>
        /// Collects details only in the "Tavern" and "DungeonScene" scenes. In any other scene, the
        /// report fields are left as they were.
        /// </summary>
        void SetGameInfo(ref ErrorReport errorReport)
        {
            if (SceneManager.GetActiveScene().name != "Tavern" &&
                SceneManager.GetActiveScene().name != "DungeonScene")
                return;

            SetGeneralGameInfo(ref errorReport);
            SetPlayerGameInfo(ref errorReport);
            SetCharacterGameInfo(ref errorReport);
        }

        void SetGeneralGameInfo(ref ErrorReport report)
        {
            report.activeScene = SceneManager.GetActiveScene().name;
            report.dungeonLevel = Global.GetCurrentLevelIndex.ToString();
            // Without a dungeon event, dungeonObjective is left unchanged.
            if (Global.dungeonEvent != null)
                report.dungeonObjective = Global.dungeonEvent.currentCondition.conditionType.ToString();
        }

        /// <summary>
        /// Writes the literal text "null" for the first missing link in player, then current action
        /// and skill, then target. It fills the fields below that link with "null" as well and
        /// stops. playerInCombat is set only when the player exists.
        /// </summary>
        void SetPlayerGameInfo(ref ErrorReport errorReport)
        {
            if (Global.player != null)
            {
                errorReport.player = Global.player.name;

                if (Global.player.inCombat)
                    errorReport.playerInCombat = "true";
                else
                    errorReport.playerInCombat = "false";
            }
            else
            {
                errorReport.player = "null";
                errorReport.playerSkill = "null";
                errorReport.playerTarget = "null";

                return;
            }

            BaseAction currentAction = Global.player.currentAction;
            if (currentAction != null && currentAction.currentSkill != null)
            {
                errorReport.playerSkill = currentAction.currentSkill.name;
            }
            else
            {
                errorReport.playerSkill = "null";
                errorReport.playerTarget = "null";

                return;
            }

            if (currentAction.currentSkill.targetCharacter != null)
                errorReport.playerTarget = currentAction.currentSkill.targetCharacter.name;
            else
                errorReport.playerTarget = "null";
        }

        /// <summary>
        /// Follows the same pattern as SetPlayerGameInfo, starting from the dungeon controller's
        /// current character. Each missing link writes "null" to its field and to the fields that
        /// depend on it.
        /// </summary>
        void SetCharacterGameInfo(ref ErrorReport errorReport)
        {
            Character currentCharacter;

            if (Global.dungeonController != null && Global.dungeonController.currentCharacter != null)
            {
                currentCharacter = Global.dungeonController.currentCharacter;
                errorReport.currentCharacter = currentCharacter.name;
            }
            else
            {
                errorReport.currentCharacter = "null";
                errorReport.currentCharacterSkill = "null";
                errorReport.currentCharacterTarget = "null";

                return;
            }

            if (currentCharacter.currentAction != null && currentCharacter.currentAction.currentSkill != null)
            {
                errorReport.currentCharacterSkill = currentCharacter.currentAction.currentSkill.name;
            }
            else
            {
                errorReport.currentCharacterSkill = "null";
                errorReport.currentCharacterTarget = "null";

                return;
            }

            if (currentCharacter.currentAction.currentSkill.targetCharacter != null)
                errorReport.currentCharacterTarget = currentCharacter.currentAction.currentSkill.targetCharacter.name;
            else
                errorReport.currentCharacterTarget = "null";
        }
        #endregion

		void ClearTempScreenshots()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(Application.temporaryCachePath);
            FileInfo[] fileInfo = directoryInfo.GetFiles("*.jpg");

            foreach (FileInfo file in fileInfo)
            {
                if (file.Name.Contains(screenshotNamePrefix))
                    file.Delete();
            }
        }
				
        /// <summary>
        /// SmtpClient raises this when SendAsync finishes. UserState is the report passed to
        /// SendAsync, and a failed send puts it back in the cache.
        /// </summary>
        void EmailHasBeenSent(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (EnableLogs)
                    Debug.Log(e.Error);

                ErrorReport errorReport = (ErrorReport)e.UserState;

                AddErrorToCache(errorReport);
            }
            else
            {
                if (EnableLogs)
                    Debug.Log("Error report email has beent sent.");
            }
        }
				
        /// <summary>
        /// Does nothing when EnableCache is off. A new report is appended and the whole file is
        /// rewritten. A report already present, matched by ErrorReport.Equals, is not added twice.
        /// Instead its cached copy is widened to Both, so a report that failed on both channels is
        /// retried on both. Widening does not rewrite the file.
        /// </summary>
        void AddErrorToCache(ErrorReport errorReport)
        {
            lock (_lockObject)
            {
                if (EnableCache)
                {
                    var result = _errorCache.Find(e => e.Equals(errorReport));
                    if (result == null)
                    {
                        _errorCache.Add(errorReport);
                        ListSaver.Save(_persistentDataPath + "/" + CacheSaveLocation, _errorCache);

                        if (EnableLogs)
                            Debug.Log("Added error report to cache to be sent to " + errorReport.needsToBeSendTo + ".");
                    }
                    else
                    {
						result.needsToBeSendTo = ErrorReport.NeedsToBeSendTo.Both;
                        
						if (EnableLogs)
                            Debug.Log("Set cached error to be sent to both server & email.");
					}
				}                
			}
		}
		
		/// <summary>
		/// Scans the enum values for the position of type and returns that position's flag. It
		/// returns false when the flag is off.
		/// </summary>
		public bool LogTypeEnabled(LogType type)
        {
            for (int i = 0; i < _availableLogTypes.Length; i++)
            {
                if (type == _availableLogTypes[i] && EnabledLogTypes[i])
                    return true;
            }

            return false;
        }
    }
}
