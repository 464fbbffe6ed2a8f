// Plays the EnCore host and iOS for the module.
using System;
using EnCore;
using EnCore.PushNotifications.iOS;
using Foundation;
using UIKit;
using UserNotifications;
using static System.Console;

var titles = args;
// With --ios first and at least one more argument, the second sets the simulated iOS version and
// the rest are titles: --ios 9.3 A B gives version 9.3 and titles A, B; a lone --ios stays a
// title.
if (args.Length > 1 && args[0] == "--ios")
{
    UIDevice.CurrentDevice.SystemVersion = Version.Parse(args[1]);
    titles = args[2..];
}

var batch = new CompositionBatch();
batch.AddInstance<IPushNotificationsHandler>(new PrintingHandler());
new PushNotificationsModule().RegisterServices(batch);
var center = UNUserNotificationCenter.Current;
var app = UIApplication.SharedApplication;
WriteLine($"Authorization: {center.RequestedOptions}");
WriteLine($"Settings: {app.UserNotificationSettings?.Types}");
WriteLine($"Remote notifications: {app.IsRegisteredForRemoteNotifications}");
// Without a delegate there is nothing to drive, so only the registration state above is printed.
if (center.Delegate == null)
{
    return;
}

foreach (var title in titles)
{
    // An empty argument makes a payload with no title, which exercises the handler's failure path.
    var userInfo = title == "" ? new NSDictionary() : new NSDictionary { ["title"] = title };
    var notification = new UNNotification(new UNNotificationRequest(new UNNotificationContent(userInfo)));
    // Each title is presented in the foreground, then tapped.
    center.Delegate.WillPresentNotification(center, notification, o => WriteLine($"Presented, completion: {o}"));
    center.Delegate.DidReceiveNotificationResponse(center, new UNNotificationResponse(notification), () => WriteLine("Tapped, completion ran"));
}

class PrintingHandler : IPushNotificationsHandler
{
    public void OnError(Exception e) => WriteLine($"OnError: {e.Message}");

    // The indexer throws when the payload has no title.
    public void OnRecieve(NSDictionary userInfo, bool fromBackground)
        => WriteLine($"Received {userInfo["title"]}, fromBackground: {fromBackground}");
}
