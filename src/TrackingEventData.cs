using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// <para>Main data structure for the tracking event system.</para>
/// </summary>
[Serializable]
public class TrackingEventData
{
    /// <summary>
    /// The action type of the tracking event
    /// </summary>
    private TrackingEventType m_action;

    /// <summary>
    /// The session id of the tracking event, client side created.
    /// </summary>
    public string sid;

    /// <summary>
    /// The app version of the event (client creates and sets)
    /// </summary>
    public string appversion;

    /// <summary>
    /// Dictionary containing server side attributes.
    /// </summary>
	public Dictionary<string, object> attr = new Dictionary<string, object>();

    /// <summary>
    /// Dictionary containing tracking event specific attributes.
    /// </summary>
	public Dictionary<string, object> payload = new Dictionary<string, object>();

    /// <summary>
    /// Gets the action type of the tracking event (pseudo-public property used by serializer)
    /// </summary>
    /// <returns>The action.</returns>
    public TrackingEventType GetAction()
    {
        // Named as a method so the serializer does not write it; the action string property is
        // written instead.
        return m_action;
    }

    /// <summary>
    /// Sets the type of the tracking event (based upon TrackingEventType enumeration)
    /// </summary>
    /// <param name="type">Type.</param>
    public void SetAction(TrackingEventType type)
    {
        m_action = type;
    }

    /// <summary>
    /// Gets the string value of the action type.
    /// </summary>
    /// <value>The action.</value>
    public string action
    {
        get
        {
            // Gives the enum member name, for example "EVENT" or "USER_ATTR".
            return m_action.ToString();
        }
    }
}
