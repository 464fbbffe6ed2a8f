/*
 * Creates the notification delegate during service registration, which starts the permission
 * request and remote notification registration.
 */
using UIKit;
using Foundation;
using UserNotifications;

namespace EnCore.PushNotifications.iOS
{
    public class PushNotificationsModule : Module
    {
        NotificationDelegate _notificationDelegate;

        public override void RegisterServices(ICompositionBatch batch)
        {
            _notificationDelegate = new NotificationDelegate();
        }
    }
}
