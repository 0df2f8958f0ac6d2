// Stand-in for Caliburn.Micro 1.x: the event aggregator, the UI-thread helper and logging.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Caliburn.Micro
{
    public interface IHandle<TMessage>
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);
        void Publish(object message);
    }

    /// <summary>
    /// Hands a message, on the UI thread, to every subscriber that implements IHandle for it.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        /// <summary>
        /// Subscribers are held by strong reference here, so each stays alive and keeps receiving
        /// messages while the aggregator lives; Caliburn.Micro holds them by weak reference.
        /// </summary>
        private readonly List<object> m_subscribers = new List<object>();

        public void Subscribe(object subscriber)
        {
            lock (m_subscribers)
            {
                if (!m_subscribers.Contains(subscriber)) m_subscribers.Add(subscriber);
            }
        }

        public void Publish(object message)
        {
            object[] subscribers;
            lock (m_subscribers) subscribers = m_subscribers.ToArray();

            Execute.OnUIThread(() =>
            {
                foreach (object subscriber in subscribers)
                {
                    foreach (Type handler in subscriber.GetType().GetInterfaces().Where(i => i.IsGenericType
                        && i.GetGenericTypeDefinition() == typeof(IHandle<>)
                        && i.GetGenericArguments()[0].IsInstanceOfType(message)))
                    {
                        handler.GetMethod("Handle").Invoke(subscriber, new[] { message });
                    }
                }
            });
        }
    }

    public static class Execute
    {
        /// <summary>Runs an action inline until the bootstrapper points it at the UI dispatcher.</summary>
        internal static Action<Action> Dispatch = action => action();

        public static void OnUIThread(Action action)
        {
            Dispatch(action);
        }
    }

    public interface ILog
    {
        void Info(string format, params object[] args);
        void Error(Exception exception);
    }

    public static class LogManager
    {
        public static ILog GetLog(Type type)
        {
            // Writes to Trace, whereas Caliburn.Micro's default GetLog returns a log that discards
            // everything.
            return new TraceLog(type.Name);
        }

        private sealed class TraceLog : ILog
        {
            private readonly string m_category;

            public TraceLog(string category)
            {
                m_category = category;
            }

            public void Info(string format, params object[] args)
            {
                Trace.WriteLine(string.Format(format, args), m_category);
            }

            public void Error(Exception exception)
            {
                Trace.WriteLine(exception, m_category);
            }
        }
    }
}
