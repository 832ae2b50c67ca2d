/*
 * Tracker backend that turns forwarded log entries into Sentry events and sends them with a
 * SharpRaven client. Depending on the settings flag, Log sends each event inline or queues the
 * send on the thread pool. A BeforeSend hook copies the shared user context into each outgoing
 * packet's user, device and OS sections. Initialize must run before Log, because it creates the
 * client.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using SharpRaven;
using SharpRaven.Data;
using UnityEngine;

namespace TaltaTix.ErrorTracker
{
    public class RavenErrorTracker : ErrorTrackerBase
    {
        RavenClient ravenClient;
        bool asyncReporting;

        public RavenErrorTracker() : base() { }

        public override void Initialize(ErrorTrackerSettings errorTrackerSettings, ErrorTrackerUser userData)
        {
            base.Initialize(errorTrackerSettings, userData);

            // Registers a process-wide certificate check on ServicePointManager that accepts a
            // server certificate only when no SSL policy errors were reported; it applies to every
            // request that goes through ServicePointManager.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += delegate (
                    object sender,
                    X509Certificate certificate,
                    X509Chain chain,
                    SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };

            ravenClient = new RavenClient(errorTrackerSettings.RavenSettings.DSN);
            asyncReporting = errorTrackerSettings.AsyncReporting;

            ravenClient.BeforeSend += OnBeforeSend;
        }

        public override void Log(string message, string stackTrace, LogType type)
        {
            if (asyncReporting)
                CaptureLogAsync(message, stackTrace, type);
            else
                CaptureLog(message, stackTrace, type);
        }

        void CaptureLogAsync(string message, string stackTrace, LogType type)
        {
            // Returns at once; building the event, which reads the user data, and sending it
            // happen later on a pool thread.
            ThreadPool.QueueUserWorkItem(obj => { CaptureLog(message, stackTrace, type); });
        }

        void CaptureLog(string message, string stackTrace, LogType type)
        {
            // The message and stack trace are joined into one text, with a newline between them.
            var Event = new SentryEvent(message + System.Environment.NewLine + stackTrace);
            Event.Extra = errorTrackerUserData.Extra;

            // Exception maps to Fatal, Error to Error and Assert to Warning; any other type, which
            // the manager's log hook never forwards, becomes Info.
            switch (type)
            {
                case LogType.Exception:
                    Event.Level = ErrorLevel.Fatal;
                    break;
                case LogType.Error:
                    Event.Level = ErrorLevel.Error;
                    break;
                case LogType.Assert:
                    Event.Level = ErrorLevel.Warning;
                    break;
                default:
                    Event.Level = ErrorLevel.Info;
                    break;
            }

            ravenClient.Capture(Event);
        }

        Requester OnBeforeSend(Requester requester)
        {
            // Each packet section is filled only if it already exists on the packet; missing
            // sections are left alone.
            if (requester.Packet.User != null)
            {
                if (errorTrackerUserData.UserID != null)
                {
                    requester.Packet.User.Id = errorTrackerUserData.UserID;
                }
                else
                {
                    // A fixed placeholder keeps the user ID non-null when no ID has been set.
                    requester.Packet.User.Id = "User not available";
                }

                if (errorTrackerUserData.GameVersion != null)
                {
                    requester.Packet.User.GameVersion = errorTrackerUserData.GameVersion;
                }

                // The game version is written only when set, but the build number is always
                // copied, even when null.
                requester.Packet.User.BuildNumber = errorTrackerUserData.BuildNumber;
            }

            if (requester.Packet.Contexts.Device != null)
            {
                requester.Packet.Contexts.Device.Platform = errorTrackerUserData.Platform;
                requester.Packet.Contexts.Device.Family = errorTrackerUserData.DeviceFamily;
                requester.Packet.Contexts.Device.Model = errorTrackerUserData.DeviceModel;
            }

            if (requester.Packet.Contexts.OperatingSystem != null)
            {
                requester.Packet.Contexts.OperatingSystem.Version = errorTrackerUserData.OperatingSystem;
            }

            return requester;
        }
    }
}
