using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// <para>Base class for Tracking Event framework that provides some convenience classes for user code.</para>
/// </summary>
public class TrackingEventBase
{
    /// <summary>
    /// Holds all instance data.
    /// 
    /// This needs to be public (due to current implementation of data serialization).
    /// Although changing this class requires a full project update, we could fix this by serializing 'out of band',
    /// instead of 1 header + json.
    /// </summary>
    public TrackingEventData Data = new TrackingEventData();

    /// <summary>
    /// Protected empty constructor - enforces that user must use an invocable class.
    /// </summary>
    protected TrackingEventBase()
    {
    }

    /// <summary>
    /// Gets the attribute dictionary
    /// </summary>
    /// <value>The attribute.</value>
    public IDictionary<string, object> Attr
    {
        get
        {
            // Hands out the live dictionary, so edits through Attr change Data directly.
            return Data.attr;
        }
    }

    /// <summary>
    /// Gets the payload dictionary
    /// </summary>
    /// <value>The payload.</value>
    public IDictionary<string, object> Payload
    {
        get
        {
            return Data.payload;
        }
    }

    /// <summary>
    /// Gets the TrackingEventData object
    /// </summary>
    /// <returns>The data.</returns>
    public TrackingEventData GetData()
    {
        // Returns the same object, not a copy.
        return Data;
    }

    /// <summary>
    /// Assignes the session id and client version to the Tracking Event
    /// </summary>
    /// <param name="sid">Sid.</param>
    /// <param name="clientVersion">Client version.</param>
    public void SetSession(string sid, string clientVersion)
    {
        // Both values are overwritten on each call; nothing checks for null.
        Data.sid = sid;
        Data.appversion = clientVersion;
    }
}
