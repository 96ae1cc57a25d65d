// Stand-in for Microsoft.Practices.CompositeUI (Composite UI Application Block): the work item and
// its state, with the members that the library's files use. The host builds work items; nothing
// here injects into them.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.CompositeUI
{
    /// <summary>
    /// A unit of work: its state, and the work item it belongs to.
    /// </summary>
    public class WorkItem
    {
        private WorkItem _parent;

        public State State { get; } = new State();

        public ServiceCollection Services { get; } = new ServiceCollection();

        public WorkItem Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// The top of the work item tree; a work item without a parent is its own root.
        /// </summary>
        public WorkItem RootWorkItem => _parent == null ? this : _parent.RootWorkItem;
    }

    /// <summary>
    /// Named values of a work item; a missing name reads as null.
    /// </summary>
    public class State
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object this[string key]
        {
            get { return _values.TryGetValue(key, out var value) ? value : null; }
            set { _values[key] = value; }
        }
    }

    /// <summary>
    /// The services of a work item, one per type.
    /// </summary>
    public class ServiceCollection
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public void Add<TService>(TService service)
        {
            _services[typeof(TService)] = service;
        }

        /// <summary>
        /// The service of the type, or null when the work item has none.
        /// </summary>
        public TService Get<TService>()
        {
            return _services.TryGetValue(typeof(TService), out var service) ? (TService)service : default(TService);
        }
    }

    /// <summary>
    /// Marks a property that receives the named state of its work item.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class StateAttribute : Attribute
    {
        public StateAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Marks a property that receives a service of its work item.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class ServiceDependencyAttribute : Attribute
    {
    }
}

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    public enum PublicationScope
    {
        Global,
        WorkItem,
        Descendants,
    }

    /// <summary>
    /// Marks an event that the event broker publishes under a topic.
    /// </summary>
    [AttributeUsage(AttributeTargets.Event)]
    public sealed class EventPublicationAttribute : Attribute
    {
        public EventPublicationAttribute(string topic, PublicationScope scope)
        {
            Topic = topic;
            Scope = scope;
        }

        public string Topic { get; }

        public PublicationScope Scope { get; }
    }
}

namespace Microsoft.Practices.SmartClient.Library
{
    /// <summary>
    /// Runs the use case of a work item.
    /// </summary>
    public class WorkItemController
    {
        public Microsoft.Practices.CompositeUI.WorkItem WorkItem { get; set; }

        public virtual void Run()
        {
        }
    }
}
