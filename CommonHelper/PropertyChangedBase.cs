/*
 * Lets data binding find one "<Property>Changed" event per property of a model, and raises those
 * events from OnPropertyChanged. The static constructor registers ChangedEventProvider once.
 * TypeDescriptor then asks that provider for a ChangedEventTypeDescriptor, which adds a
 * ChangedEventDescriptor for every property that lacks a declared event of that name. Subscribing
 * through such a descriptor stores the handler in the instance's changedHandlers_, keyed by
 * property name. OnPropertyChanged raises PropertyChanged and then calls the stored handlers whose
 * key matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CommonHelper
{
    /// <summary>
    /// Base of bindable models: raises PropertyChanged for the named property. Each property also
    /// shows TypeDescriptor a "&lt;Property&gt;Changed" event, raised together with PropertyChanged,
    /// because Mono's WinForms bindings listen for such events and not for PropertyChanged.
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Per-instance handlers of the synthetic events, as (property name, handler) pairs, filled
        /// and emptied only through ChangedEventDescriptor. A handler added twice is kept twice and
        /// must be removed twice.
        /// </summary>
        private readonly List<KeyValuePair<string, EventHandler>> changedHandlers_ = new List<KeyValuePair<string, EventHandler>>();

        static PropertyChangedBase()
        {
            // Runs once before the first use of the type. TypeDescriptor then consults this
            // provider for PropertyChangedBase and for the types derived from it.
            TypeDescriptor.AddProvider(new ChangedEventProvider(), typeof(PropertyChangedBase));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }

            // Iterates a copy, so a handler may subscribe or unsubscribe while the event is being
            // raised.
            foreach (var changed in changedHandlers_.ToArray())
            {
                if (changed.Key == propertyName)
                {
                    changed.Value(this, EventArgs.Empty);
                }
            }
        }

        private class ChangedEventProvider : TypeDescriptionProvider
        {
            /// <summary>
            /// The parent provider is read before AddProvider installs this one, so base calls
            /// reach the previous provider instead of looping back here.
            /// </summary>
            public ChangedEventProvider() : base(TypeDescriptor.GetProvider(typeof(PropertyChangedBase)))
            {
            }

            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
            {
                return new ChangedEventTypeDescriptor(base.GetTypeDescriptor(objectType, instance), objectType);
            }
        }

        private class ChangedEventTypeDescriptor : CustomTypeDescriptor
        {
            private readonly Type componentType_;

            public ChangedEventTypeDescriptor(ICustomTypeDescriptor parent, Type componentType) : base(parent)
            {
                componentType_ = componentType;
            }

            public override EventDescriptorCollection GetEvents()
            {
                return AddChangedEvents(base.GetEvents());
            }

            public override EventDescriptorCollection GetEvents(Attribute[] attributes)
            {
                return AddChangedEvents(base.GetEvents(attributes));
            }

            private EventDescriptorCollection AddChangedEvents(EventDescriptorCollection events)
            {
                var all = new List<EventDescriptor>();
                foreach (EventDescriptor item in events)
                {
                    all.Add(item);
                }

                foreach (PropertyDescriptor property in GetProperties())
                {
                    // The name check is case-sensitive. A property that already has a declared
                    // event, such as TitleChanged, keeps that event and gets no synthetic one.
                    if (events.Find(property.Name + "Changed", false) == null)
                    {
                        all.Add(new ChangedEventDescriptor(property.Name, componentType_));
                    }
                }

                return new EventDescriptorCollection(all.ToArray());
            }
        }

        private class ChangedEventDescriptor : EventDescriptor
        {
            private readonly string propertyName_;
            private readonly Type componentType_;

            public ChangedEventDescriptor(string propertyName, Type componentType) : base(propertyName + "Changed", null)
            {
                propertyName_ = propertyName;
                componentType_ = componentType;
            }

            public override Type ComponentType
            {
                get { return componentType_; }
            }

            public override Type EventType
            {
                get { return typeof(EventHandler); }
            }

            public override bool IsMulticast
            {
                get { return true; }
            }

            /// <summary>
            /// component must be a PropertyChangedBase and value an EventHandler, or the casts
            /// throw.
            /// </summary>
            public override void AddEventHandler(object component, Delegate value)
            {
                ((PropertyChangedBase)component).changedHandlers_.Add(new KeyValuePair<string, EventHandler>(propertyName_, (EventHandler)value));
            }

            /// <summary>
            /// Removes the first pair whose name and delegate compare equal; a handler that was
            /// never added leaves the list unchanged.
            /// </summary>
            public override void RemoveEventHandler(object component, Delegate value)
            {
                ((PropertyChangedBase)component).changedHandlers_.Remove(new KeyValuePair<string, EventHandler>(propertyName_, (EventHandler)value));
            }
        }
    }
}
