using UnityEngine;

/// <summary>
/// Tracking user attr.
/// </summary>
public class TrackingUserAttr : TrackingEvent
{
    /// <summary>
    /// Constructor - sets the event type (the user attr is an 'event-less event' or meta event).
    /// </summary>
    public TrackingUserAttr()
    {
        // The base constructor with no arguments sets no action, so this sets USER_ATTR.
        Data.SetAction(TrackingEventType.USER_ATTR);
    }

    /// <summary>
    /// User attribute setter.
    /// </summary>
    public void Set(string _attr, object _val)
    {
        Data.attr[_attr] = _val;
    }

    /// <summary>
    /// User attribute getter.
    /// </summary>
    public object Get(string _attr)
    {
        // Throws KeyNotFoundException when the attribute was never set.
        return Data.attr[_attr];
    }

    /// <summary>
    /// Tracking user attr specific validation (does at least 1 attr exist? return TRUE if so).
    /// </summary>
    public override bool Validate()
    {
        // The count includes every entry in attr, including an eventName if one was set.
        return Data.attr.Count > 0;
    }
}
