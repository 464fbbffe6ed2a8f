// Stand-in for the iOS SDK: only what src/ calls. Whoever plays iOS sets the system version.
using System;
using System.Collections.Generic;
using Foundation;

namespace Foundation
{
    public class NSObject : IDisposable
    {
        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class NSDictionary : Dictionary<string, object>
    {
    }

    public class NSError : NSObject
    {
    }

    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string selector)
        {
        }
    }
}

namespace ObjCRuntime
{
    // Only so that the namespace exists.
    class Placeholder
    {
    }
}

namespace UIKit
{
    public class UIDevice
    {
        public static UIDevice CurrentDevice { get; } = new();

        /// <summary>
        /// Here a settable Version starting at 10.0; on iOS, UIDevice.SystemVersion is a read-only
        /// string reported by the device.
        /// </summary>
        public Version SystemVersion { get; set; } = new Version(10, 0);

        public bool CheckSystemVersion(int major, int minor) => SystemVersion >= new Version(major, minor);
    }

    public class UIApplication
    {
        public static UIApplication SharedApplication { get; set; } = new();

        public UIUserNotificationSettings UserNotificationSettings { get; private set; }

        public bool IsRegisteredForRemoteNotifications { get; private set; }

        public void RegisterUserNotificationSettings(UIUserNotificationSettings settings) => UserNotificationSettings = settings;

        /// <summary>
        /// This stub only sets the flag; the UIKit call asks Apple's push service for a device
        /// token and reports the result through the app delegate.
        /// </summary>
        public void RegisterForRemoteNotifications() => IsRegisteredForRemoteNotifications = true;
    }

    public record UIUserNotificationSettings(UIUserNotificationType Types)
    {
        public static UIUserNotificationSettings GetSettingsForTypes(UIUserNotificationType types, object categories) => new(types);
    }

    [Flags]
    public enum UIUserNotificationType { Badge = 1, Alert = 2, Sound = 4 }
}

namespace UserNotifications
{
    public interface IUNUserNotificationCenterDelegate
    {
        void WillPresentNotification(UNUserNotificationCenter center, UNNotification notification, Action<UNNotificationPresentationOptions> completionHandler);
        void DidReceiveNotificationResponse(UNUserNotificationCenter center, UNNotificationResponse response, Action completionHandler);
    }

    public class UNUserNotificationCenter
    {
        public static UNUserNotificationCenter Current { get; set; } = new();

        public IUNUserNotificationCenterDelegate Delegate { get; set; }

        public UNAuthorizationOptions RequestedOptions { get; private set; }

        // No user answers here, so the completion is not called.
        public void RequestAuthorization(UNAuthorizationOptions options, Action<bool, NSError> completionHandler) => RequestedOptions = options;
    }

    [Flags]
    public enum UNAuthorizationOptions { Badge = 1, Alert = 2, Sound = 4 }

    public enum UNNotificationPresentationOptions { None }

    public record UNNotificationContent(NSDictionary UserInfo);

    public record UNNotificationRequest(UNNotificationContent Content);

    public record UNNotification(UNNotificationRequest Request);

    public record UNNotificationResponse(UNNotification Notification);
}
