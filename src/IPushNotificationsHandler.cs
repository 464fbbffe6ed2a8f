/*
 * Contract for receiving push notification payloads and the errors raised while handling them.
 */
using System;
using Foundation;

namespace EnCore.PushNotifications.iOS
{
    public interface IPushNotificationsHandler
    {
        void OnError(Exception e);
        void OnRecieve(NSDictionary userInfo, bool fromBackground);
    }
}
