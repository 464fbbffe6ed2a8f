/*
 * Connects iOS notification callbacks to an IPushNotificationsHandler resolved through Service.
 * Construction requests alert, badge and sound permission, registers for remote notifications and
 * subscribes to IOSIncomingEvents.NotificationResponseReceived. Foreground notifications reach the
 * handler directly with fromBackground false. Tapped responses go to IOSIncomingEvents and reach
 * the handler through OnResponseReceived. Dispose removes both the subscription and the delegate
 * assignment.
 */
using System;
using UIKit;
using Foundation;
using ObjCRuntime;
using UserNotifications;

namespace EnCore.PushNotifications.iOS
{
    public class NotificationDelegate : NSObject, IUNUserNotificationCenterDelegate
    {
        /// <summary>
        /// Resolved on every access rather than cached, so each callback uses whichever instance
        /// Service returns at that moment.
        /// </summary>
        IPushNotificationsHandler PushNotificationsHandler => Service<IPushNotificationsHandler>.GetInstance();

        public NotificationDelegate()
        {
            RegisterForNotifications();
            IOSIncomingEvents.NotificationResponseReceived += OnResponseReceived;
        }

        // Request the PN device token
        void RegisterForNotifications()
        {
            // iOS 10 and later use UNUserNotificationCenter and set this object as its delegate.
            // Older versions only register settings, so the delegate callbacks below apply only
            // from iOS 10.
            if (UIDevice.CurrentDevice.CheckSystemVersion(10, 0))
            {
                const UNAuthorizationOptions authOptions = UNAuthorizationOptions.Badge | UNAuthorizationOptions.Alert | UNAuthorizationOptions.Sound;
                UNUserNotificationCenter.Current.RequestAuthorization(authOptions, (granted, error) => { });
                UNUserNotificationCenter.Current.Delegate = this;
            }
            else
            {
                var settings = UIUserNotificationSettings.GetSettingsForTypes(
                    UIUserNotificationType.Badge | UIUserNotificationType.Alert | UIUserNotificationType.Sound,
                    null);
                UIApplication.SharedApplication.RegisterUserNotificationSettings(settings);
            }
            UIApplication.SharedApplication.RegisterForRemoteNotifications();
        }

        // Remote notification message received (User opened app)
        [Export("userNotificationCenter:willPresentNotification:withCompletionHandler:")]
        public void WillPresentNotification(UNUserNotificationCenter center, UNNotification notification, Action<UNNotificationPresentationOptions> completionHandler)
        {
            try
            {
                var userInfo = notification.Request.Content.UserInfo;
                OnNotificationReceived(userInfo, fromBackground: false);
            }
            finally
            {
                // Placed in finally so iOS always gets its completion call, even if handling
                // throws. None means the notification shows no banner, sound or badge while the
                // app is in the foreground.
                completionHandler(UNNotificationPresentationOptions.None);
            }
        }

        [Export("userNotificationCenter:didReceiveNotificationResponse:withCompletionHandler:")]
        public void DidReceiveNotificationResponse(UNUserNotificationCenter center,
                                                   UNNotificationResponse response,
                                                   Action completionHandler)
        {
            try
            {
                IOSIncomingEvents.ReceiveNotificationResponse(response, true);
            }
            finally
            {
                completionHandler();
            }
        }

        void OnResponseReceived(UNNotificationResponse response, bool fromBackground)
        {
            var userInfo = response.Notification.Request.Content.UserInfo;
            OnNotificationReceived(userInfo, fromBackground);
        }

        void OnNotificationReceived(NSDictionary userInfo, bool fromBackground)
        {
            try
            {
                // Handler exceptions are passed to OnError, but an exception thrown by OnError
                // itself is not caught here.
                PushNotificationsHandler.OnRecieve(userInfo, fromBackground);
            }
            catch (Exception e)
            {
                PushNotificationsHandler.OnError(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IOSIncomingEvents.NotificationResponseReceived -= OnResponseReceived;

                // Cleared only if it is still this object, so a delegate set later elsewhere is
                // left in place.
                if(UNUserNotificationCenter.Current.Delegate == this)
                {
                    UNUserNotificationCenter.Current.Delegate = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
