using UnityEngine;

/// <summary>
/// <para>A class representing a tracking event within the tracking system.</para>
/// </summary>
public class TrackingEvent : TrackingEventBase
{
    /// <summary>
    /// Constructor - creates a tracking event without specifying the event name during construction (which requires the event name be set before dispatch).
    /// </summary>
    public TrackingEvent()
    {
    }

    /// <summary>
    /// Constructor - creates a tracking event by specifying the event name during construction.
    /// </summary>
    /// <param name="_eventName">Event name.</param>
    public TrackingEvent(string _eventName)
    {
        // The action is set before the name, so Validate then requires a name.
        Data.SetAction(TrackingEventType.EVENT);
        EventName = _eventName;
    }

   
    /// <summary>
    /// Constructor - creates a tracking event by specifying the event name and key value pairs for events during construction.
    /// NOTE: You will need to pass an even number of params for the event pairs (eg: event type, buttonClick, timestamp, (long) 000 ...)
    /// </summary>
    /// <param name="_eventName">Event name.</param>
    /// <param name="_payload">Alternating keys and values.</param>
    public TrackingEvent(string _eventName, params object[] _payload)
        : this(_eventName)
    {
        // Reads pairs as key then value; with an odd count the last key is dropped. A null key
        // skips its pair, and a null value is stored as an empty string.
        for (int i = 1; i < _payload.Length; i += 2)
        {
            if (_payload[i - 1] != null)
            {
                Payload[_payload[i - 1].ToString()] = _payload[i] ?? string.Empty;
            }
        }
    }

    /// <summary>
    /// Gets or sets the name of the event.
    /// </summary>
    /// <value>The name of the event.</value>
    public string EventName
    {
        get
        {
            // Returns null until a name is set, which makes Validate fail for an EVENT.
            return Data.attr.ContainsKey("eventName") ? Data.attr["eventName"].ToString() : null;
        }
        set
        {
            Data.attr["eventName"] = value;
        }
    }

    /// <summary>
    /// Tracking event class specific validation (if userdefined) - good place to add a setup, etc. method that provides quick construction checking.
    /// </summary>
    public virtual bool Validate()
    {
        // Any action other than EVENT passes here without a name.
        return Data.GetAction() != TrackingEventType.EVENT || EventName != null;
    }
}
