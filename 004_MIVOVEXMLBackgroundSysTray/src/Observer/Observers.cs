/*
 * Tracks subscribers with a small observer pattern. SubscriberHandler stores SubscriberInfo
 * entries that are added or removed through Status and pushes each change to its observers. When
 * an observer first subscribes, it replays all stored entries to it. PublisherMonitor is one such
 * observer and keeps only a list of subscriber names, adding on Add notices and dropping on Remove
 * notices. LastSubscriberClaimed completes and drops every observer but keeps the stored entries.
 */
using System;
using System.Collections.Generic;

namespace MIVOVEX.ML.BackgroundSysTray.Observer
{
    public class PublisherMonitor : IObserver<SubscriberInfo>
    {
        private readonly string Name;
        /// <summary>
        /// Set by Subscribe; Unsubscribe disposes it, so Subscribe must have run first with a
        /// non-null provider.
        /// </summary>
        private IDisposable cancellation;
        /// <summary>
        /// Holds names only, with no repeats, because only OnNext adds to it and it skips a name
        /// already present.
        /// </summary>
        private List<string> subscribersInfo = new List<string>();

        public PublisherMonitor(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            Name = name;
        }

        // Subscribes to the provider  
        public virtual void Subscribe(SubscriberHandler provider)
        {
            if (provider != null)
            {
                cancellation = provider.Subscribe(this);
            }
        }

        // Cancel subscription  
        public virtual void Unsubscribe()
        {
            cancellation.Dispose();
            if (subscribersInfo != null && subscribersInfo.Count > 0)
            {
                subscribersInfo.Clear();
            }
        }

        public virtual void OnCompleted()
        {
            // Completion empties the name list but leaves cancellation as it is.
            if (subscribersInfo != null && subscribersInfo.Count > 0)
            {
                subscribersInfo.Clear();
            }
        }

        public void OnError(Exception error)
        {
        }

        public void OnNext(SubscriberInfo value)
        {
            if (value != null)
            {
                // Removal happens in a second pass because changing a List while a foreach walks
                // it throws InvalidOperationException.
                if (value.OperationType == OperationType.Remove)
                {
                    var removeList = new List<string>();
                    foreach (var info in subscribersInfo)
                    {
                        // Matches the name carried by the Remove notice, which SubscriberHandler
                        // takes from the Status call and not from the stored entry that matched by
                        // type.
                        if (info == value.Name)
                        {
                            removeList.Add(info);
                        }
                    }

                    foreach (var removeInfo in removeList)
                    {
                        subscribersInfo.Remove(removeInfo);
                    }
                }
                else if (value.OperationType == OperationType.Add)
                {
                    if (!subscribersInfo.Contains(value.Name))
                    {
                        subscribersInfo.Add(value.Name);
                    }
                }
            }
        }
    }


    public class SubscriberHandler : IObservable<SubscriberInfo>
    {
        private List<IObserver<SubscriberInfo>> _observers;
        private List<SubscriberInfo> _subscriberInfos;

        public SubscriberHandler()
        {
            _observers = new List<IObserver<SubscriberInfo>>();
            _subscriberInfos = new List<SubscriberInfo>();
        }

        public IDisposable Subscribe(IObserver<SubscriberInfo> observer) 
        {
            if (observer != null) 
            {
                // An observer already in the list is not added again and gets no replay, yet it
                // still receives a new Unsubscriber.
                if(!_observers.Contains(observer))
                {
                    _observers.Add(observer);
                    // Replays every stored entry, each still marked Add, so a late observer
                    // catches up on the current subscribers.
                    foreach(var info in _subscriberInfos)
                    {
                        observer.OnNext(info);
                    }
                }
                return new Unsubscriber<SubscriberInfo>(_observers, observer);
            }
            else
            {
                var ex = new ArgumentNullException("argument observer is null");                
                throw ex;
            }
        }

        public void Status(int id, string name, SubscriberType subscriberType, SubscriberSubType subscriberSubType, OperationType operationType)
        {
            var info = new SubscriberInfo(id, name, subscriberType, subscriberSubType);
            info.OperationType = operationType;
            if (operationType == OperationType.Add)
            {
                // SubscriberInfo does not override Equals, so entries are compared field by
                // field. An Add matching a held entry is neither stored nor announced.
                if (!_subscriberInfos.Exists(s => s.Id == info.Id && s.Name == info.Name && s.SubscriberType == info.SubscriberType && s.SubscriberSubType == info.SubscriberSubType))
                {
                    _subscriberInfos.Add(info);
                    foreach (var observer in _observers)
                    {
                        observer.OnNext(info);
                    }
                }
            }
            else if (operationType == OperationType.Remove)
            {
                // Remove matches on SubscriberType and SubscriberSubType only, ignoring Id and
                // Name, so one request can remove several entries; removal waits for the loop to
                // end because the list cannot change during foreach.
                var removeList = new List<SubscriberInfo>();
                foreach (var subInfo in _subscriberInfos)
                {
                    // Observers get the incoming info once per matching stored entry, so two
                    // matches mean two notifications. The info carries the requested
                    // OperationType.
                    if (info.SubscriberType == subInfo.SubscriberType && info.SubscriberSubType == subInfo.SubscriberSubType)
                    {
                        removeList.Add(subInfo);
                        foreach (var observer in _observers)
                        {
                            observer.OnNext(info);
                        }
                    }
                }

                foreach (var removeInfo in removeList)
                {
                    _subscriberInfos.Remove(removeInfo);
                }
                removeList.Clear();
            }
        }

        public void LastSubscriberClaimed()
        {
            foreach (var observer in _observers)
            {
                // Observers are completed in list order and then all dropped; stored entries stay
                // and are replayed to later subscribers.
                observer.OnCompleted();
            }
            _observers.Clear();
        }
    }


    public class SubscriberInfo
    {
        /// <summary>
        /// Holds the enum's default value of 0 until it is set; Status assigns it right after
        /// construction, so stored and sent entries carry the requested operation.
        /// </summary>
        private OperationType _operationType;

        public SubscriberInfo(int id, string name, SubscriberType type, SubscriberSubType subType)
        {
            Id = id;
            Name = name;
            SubscriberType = type;
            SubscriberSubType = subType;
        }

        /// <summary>
        /// Id, Name and both types are fixed at construction; only OperationType can change
        /// afterwards.
        /// </summary>
        public int Id { get; }
        public string Name { get; }
        public SubscriberType SubscriberType { get; }
        public SubscriberSubType SubscriberSubType { get; }

        public OperationType OperationType
        {
            get { return _operationType; }
            set 
            {
                if (_operationType != value)
                {
                    _operationType = value;
                }
            }            
        }
    }
}
