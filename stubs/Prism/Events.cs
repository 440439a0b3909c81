// Stand-in for Prism 4.1 (Microsoft.Practices.Prism.Events): only the members this program calls.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>The handler runs at once on the publishing thread.</summary>
        PublisherThread,
        /// <summary>The handler is posted to the thread that made the event aggregator.</summary>
        UIThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public abstract class EventBase
    {
        internal SynchronizationContext UIContext;
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        readonly List<KeyValuePair<Action<TPayload>, ThreadOption>> subscribers = new List<KeyValuePair<Action<TPayload>, ThreadOption>>();

        public void Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            lock (subscribers)
            {
                subscribers.Add(new KeyValuePair<Action<TPayload>, ThreadOption>(action, threadOption));
            }
        }

        /// <summary>
        /// UIThread handlers are posted to the UI thread; with no UI thread they run at once.
        /// </summary>
        public void Publish(TPayload payload)
        {
            KeyValuePair<Action<TPayload>, ThreadOption>[] current;
            lock (subscribers)
            {
                current = subscribers.ToArray();
            }
            foreach (var subscriber in current)
            {
                var action = subscriber.Key;
                if (subscriber.Value == ThreadOption.UIThread && UIContext != null)
                {
                    UIContext.Post(state => action(payload), null);
                }
                else
                {
                    action(payload);
                }
            }
        }
    }

    /// <summary>
    /// One event instance per event type; the UI thread is the one whose SynchronizationContext was
    /// current when the aggregator was made.
    /// </summary>
    [Export(typeof(IEventAggregator))]
    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        readonly SynchronizationContext uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { UIContext = uiContext };
                    events.Add(typeof(TEventType), existing);
                }
                return (TEventType)existing;
            }
        }
    }
}
