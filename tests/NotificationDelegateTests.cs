/*
 * xUnit tests that drive PushNotificationsModule through the stubbed iOS objects, with the test
 * class itself registered as the handler the module is given. Each test instance resets the static
 * device, application and notification center, then Start registers the module through a
 * CompositionBatch and reads back its private _notificationDelegate by reflection. The tests then
 * play iOS by calling that delegate on the current center directly. Every call that reaches the
 * handler is appended to _calls in arrival order, so each assertion checks both what arrived and
 * the sequence.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using EnCore;
using EnCore.PushNotifications.iOS;
using Foundation;
using UIKit;
using UserNotifications;
using Xunit;

// The stand-ins are shared static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test is also the app's handler.
public class NotificationDelegateTests : IPushNotificationsHandler
{
    /// <summary>
    /// Holds (userInfo, fromBackground) tuples from OnRecieve and exceptions from OnError, so
    /// Assert.Equal against an object array compares them element by element.
    /// </summary>
    readonly List<object> _calls = new();
    readonly NSDictionary _userInfo = new() { ["title"] = "Hello" };
    readonly UNNotification _notification;
    /// <summary>
    /// When set, OnRecieve records the call first and then throws this, so a test can see where the
    /// exception goes.
    /// </summary>
    Exception _throws;

    public NotificationDelegateTests()
    {
        // xUnit makes a new instance per test, and these resets keep a delegate or registration
        // flag from an earlier test from leaking in; 10.0 selects the iOS 10 path unless a test
        // lowers it before Start.
        UIDevice.CurrentDevice.SystemVersion = new Version(10, 0);
        UIApplication.SharedApplication = new();
        UNUserNotificationCenter.Current = new();
        _notification = new UNNotification(new UNNotificationRequest(new UNNotificationContent(_userInfo)));
    }

    void IPushNotificationsHandler.OnError(Exception e) => _calls.Add(e);

    void IPushNotificationsHandler.OnRecieve(NSDictionary userInfo, bool fromBackground)
    {
        _calls.Add((userInfo, fromBackground));
        if (_throws != null)
        {
            throw _throws;
        }
    }

    NotificationDelegate Start()
    {
        var batch = new CompositionBatch();
        // In these stubs AddInstance writes a static, so each Start replaces the handler for every
        // module.
        batch.AddInstance<IPushNotificationsHandler>(this);
        var module = new PushNotificationsModule();
        module.RegisterServices(batch);
        // GetField gives null if the field is renamed, and GetValue then throws, failing every
        // test.
        return (NotificationDelegate)typeof(PushNotificationsModule)
            .GetField("_notificationDelegate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
    }

    static UNUserNotificationCenter Center => UNUserNotificationCenter.Current;

    /// <summary>
    /// Plays a user tapping the shared notification.
    /// </summary>
    void Tap(Action completion) => Center.Delegate.DidReceiveNotificationResponse(Center, new UNNotificationResponse(_notification), completion);

    [Fact]
    public void RegistersOnIOS10()
    {
        using var notificationDelegate = Start();

        Assert.Equal(UNAuthorizationOptions.Badge | UNAuthorizationOptions.Alert | UNAuthorizationOptions.Sound, Center.RequestedOptions);
        Assert.Same(notificationDelegate, Center.Delegate);
        Assert.True(UIApplication.SharedApplication.IsRegisteredForRemoteNotifications);
    }

    [Fact]
    public void RegistersSettingsBeforeIOS10()
    {
        // Set before Start so that registration sees 9.3.
        UIDevice.CurrentDevice.SystemVersion = new Version(9, 3);
        using var notificationDelegate = Start();

        Assert.Equal(UIUserNotificationType.Badge | UIUserNotificationType.Alert | UIUserNotificationType.Sound,
            UIApplication.SharedApplication.UserNotificationSettings.Types);
        Assert.True(UIApplication.SharedApplication.IsRegisteredForRemoteNotifications);
        Assert.Null(Center.Delegate);
    }

    [Fact]
    public void ForegroundNotificationReachesHandler()
    {
        using var notificationDelegate = Start();
        UNNotificationPresentationOptions? option = null;

        Center.Delegate.WillPresentNotification(Center, _notification, o => option = o);

        // A presented notification arrives with fromBackground false, and the completion gets
        // None.
        Assert.Equal(new object[] { (_userInfo, false) }, _calls);
        Assert.Equal(UNNotificationPresentationOptions.None, option);
    }

    [Fact]
    public void TappedNotificationReachesHandler()
    {
        using var notificationDelegate = Start();
        var completed = false;

        Tap(() => completed = true);

        // A tap arrives with fromBackground true, and its completion still runs.
        Assert.Equal(new object[] { (_userInfo, true) }, _calls);
        Assert.True(completed);
    }

    [Fact]
    public void HandlerExceptionReachesOnError()
    {
        using var notificationDelegate = Start();
        _throws = new InvalidOperationException();
        var completed = false;

        Tap(() => completed = true);

        // The handler recorded the call before throwing, then OnError received that same exception
        // instance.
        Assert.Equal(new object[] { (_userInfo, true), _throws }, _calls);
        Assert.True(completed);
    }

    [Fact]
    public void DisposedDelegateNoLongerReceivesAndClearsOnlyItself()
    {
        // The using declarations dispose both again at the end, so Dispose must tolerate a second
        // call.
        using var first = Start();
        using var second = Start();

        first.Dispose();
        // The second Start replaced the first as the center's delegate, so disposing the first
        // must leave the center alone.
        Assert.Same(second, Center.Delegate);
        Tap(() => { });
        // Only one handler call although two delegates were created.
        Assert.Single(_calls);

        second.Dispose();
        Assert.Null(Center.Delegate);
    }
}
