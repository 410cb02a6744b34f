// Stand-in for Windows.UI.Notifications (the Windows Runtime toast API, whose contract package is
// not served here), with the members ZALVINIA's MainWindow calls. A toast is shown as a tray
// balloon with the toast's texts: a click raises Activated, closing it raises Dismissed, a toast
// that can't be shown raises Failed. Setting reads the user's and the app's notification switches
// where Windows keeps them.
using System;
using Microsoft.Win32;
using Windows.Data.Xml.Dom;
using Windows.Foundation;

namespace Windows.UI.Notifications
{
    public enum ToastTemplateType
    {
        ToastText02 = 5
    }

    public enum NotificationSetting
    {
        Enabled,
        DisabledForApplication,
        DisabledForUser
    }

    public static class ToastNotificationManager
    {
        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }

        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            // ToastText02: a bold title on the first line and a wrapped text on the second.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<toast><visual><binding template=\"" + type + "\">"
                + "<text id=\"1\"></text><text id=\"2\"></text></binding></visual></toast>");
            return doc;
        }
    }

    public sealed class ToastDismissedEventArgs
    {
    }

    public sealed class ToastFailedEventArgs
    {
        internal ToastFailedEventArgs(Exception error)
        {
            ErrorCode = error;
        }

        public Exception ErrorCode { get; private set; }
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; private set; }

        public event TypedEventHandler<ToastNotification, object> Activated;
        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;
        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;

        internal void OnActivated()
        {
            Activated?.Invoke(this, null);
        }

        internal void OnDismissed()
        {
            Dismissed?.Invoke(this, new ToastDismissedEventArgs());
        }

        internal void OnFailed(Exception error)
        {
            Failed?.Invoke(this, new ToastFailedEventArgs(error));
        }
    }

    public sealed class ToastNotifier
    {
        private const int BALLOON_TIMEOUT = 7000;

        private readonly string m_sAppId;

        internal ToastNotifier(string sAppId)
        {
            m_sAppId = sAppId;
        }

        public NotificationSetting Setting
        {
            get
            {
                object oUser = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\PushNotifications", "ToastEnabled", 1);
                if (oUser is int && (int)oUser == 0)
                {
                    return NotificationSetting.DisabledForUser;
                }
                object oApp = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Notifications\Settings\" + m_sAppId, "Enabled", 1);
                if (oApp is int && (int)oApp == 0)
                {
                    return NotificationSetting.DisabledForApplication;
                }
                return NotificationSetting.Enabled;
            }
        }

        public void Show(ToastNotification notification)
        {
            System.Xml.XmlNodeList texts = notification.Content.Document.GetElementsByTagName("text");
            System.Windows.Forms.NotifyIcon icon = new System.Windows.Forms.NotifyIcon();
            icon.Icon = System.Drawing.SystemIcons.Application;
            icon.Visible = true;
            icon.BalloonTipClicked += (s, e) => { icon.Dispose(); notification.OnActivated(); };
            icon.BalloonTipClosed += (s, e) => { icon.Dispose(); notification.OnDismissed(); };
            try
            {
                icon.ShowBalloonTip(BALLOON_TIMEOUT, texts[0].InnerText, texts[1].InnerText, System.Windows.Forms.ToolTipIcon.Info);
            }
            catch (Exception ex)
            {
                icon.Dispose();
                notification.OnFailed(ex);
            }
        }
    }
}
