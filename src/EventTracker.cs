/*
 * Keeps one shared store of named events in two separate forms. The first is a running float total
 * per name, which callers can read or read-and-reset. The second is the frame on which a name was
 * last activated, which answers whether it fired within the last few frames. SetEvent adds to a
 * total and then passes the added amount, not the new total, to each registered observer. The
 * instance is created on first access.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventTracker
{
    private const int MIN_FRAMES_EVENTS_ACTIVATION = 3;

    private Dictionary<string, float> _eventDictionary;

    private Dictionary<string, int> _eventActivationDictionary;

    private List<IEventObserver> _eventObservers;

    #region Singleton
    private static EventTracker _instance = null;
    public static EventTracker Instance
    {
        get
        {
            // Instantiate if first access
            if (_instance == null)    
            {
                _instance = new EventTracker();
            }

            return _instance;
        }
    }

    private EventTracker()
    {
        _eventDictionary = new Dictionary<string, float>();
        _eventActivationDictionary = new Dictionary<string, int>();
        _eventObservers = new List<IEventObserver>();
    }
    #endregion
    
    public void AddObserver(IEventObserver observer)
    {
        if (!_eventObservers.Contains(observer))
        {
            _eventObservers.Add(observer);
        }
    }

    public void RemoveObserver(IEventObserver observer)
    {
        _eventObservers.Remove(observer);
    }

    public void ClearObservers()
    {
        _eventObservers.Clear();
    }

    public void SetEvent(string eventName, float eventValue)
    {
        if (_eventDictionary.ContainsKey(eventName))
        {   
            float accumEventValue = _eventDictionary[eventName];
            // Values add up until consumed. For example, setting 2 and then 3 leaves 5.
            _eventDictionary[eventName] = eventValue + accumEventValue;
        }
        else
        {
            _eventDictionary[eventName] = eventValue;
        }

        // Observers are called from a copy, so one that adds or removes observers inside
        // ReceiveEvent does not change the list being looped over.
        List<IEventObserver> observersCopy = new List<IEventObserver>(_eventObservers);
        for (int i = 0; i < observersCopy.Count; ++i) 
        {         
            observersCopy[i].ReceiveEvent(eventName, eventValue);
        }
    }

    public float ConsumeEvent(string eventName)
    {        
        float eventValue = 0;
        if (eventName != null && _eventDictionary.ContainsKey(eventName))
        {
            eventValue = _eventDictionary[eventName];
            // The key is kept with value 0 instead of being removed. A null or unknown name also
            // returns 0.
            _eventDictionary[eventName] = 0;
        }
        return eventValue;
    }

    public float VerifyEvent(string eventName)
    {
        float eventValue = 0;
        if (_eventDictionary.ContainsKey(eventName))
        {
            eventValue = _eventDictionary[eventName];
        }
        return eventValue;
    }

    public void ActivateEvent(string eventName)
    {
        _eventActivationDictionary[eventName] = Time.frameCount;
    }

    public bool IsEventActivated(string eventName, float maxFrameDifference = MIN_FRAMES_EVENTS_ACTIVATION)
    {
        if (_eventActivationDictionary.ContainsKey(eventName))
        {
            // For example, if the event was activated on frame 100, the check is true on frame 103
            // because the difference of 3 is within the default 3. It is false on frame 104.
            return (Time.frameCount - _eventActivationDictionary[eventName]) <= maxFrameDifference;
        }
        return false;
    }
}
