/*
 * Event data carrying one viewport event type, None by default, whose name ToString returns.
 */
using System;

namespace AlbeDor.Engine3D.Core;

public class ViewportEventArgs : EventArgs
{
    public ViewportEventType EventType { get; }

    public ViewportEventArgs(ViewportEventType eventType = ViewportEventType.None)
    {
        EventType = eventType;
    }

    public override string ToString()
    {
        return EventType.ToString();
    }
}
