// Stand-in for the EnCore framework that loads this module.
using System;
using UserNotifications;

namespace EnCore
{
    public abstract class Module
    {
        public abstract void RegisterServices(ICompositionBatch batch);
    }

    public interface ICompositionBatch
    {
        void AddInstance<T>(T instance);
    }

    public class CompositionBatch : ICompositionBatch
    {
        public void AddInstance<T>(T instance) => Service<T>.Instance = instance;
    }

    public static class Service<T>
    {
        internal static T Instance { get; set; }

        public static T GetInstance() => Instance;
    }

    public static class IOSIncomingEvents
    {
        public static event Action<UNNotificationResponse, bool> NotificationResponseReceived;

        public static void ReceiveNotificationResponse(UNNotificationResponse response, bool fromBackground)
            => NotificationResponseReceived?.Invoke(response, fromBackground);
    }
}
