// Stand-in for the host SDK (VideoOS.Platform.Data): the events that plugins send to the event server.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Data
{
    public class EventSource
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class EventHeader
    {
        public Guid ID { get; set; }
        public string Type { get; set; }
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public EventSource Source { get; set; }
        public string CustomTag { get; set; }
        public string Name { get; set; }
        public string Class { get; set; }
        public string Version { get; set; }
    }

    public class BaseEvent
    {
        public EventHeader EventHeader { get; set; }
    }

    public class Vendor
    {
        public string Name { get; set; }
    }

    public class Rule
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public Guid ID { get; set; }
    }

    public class RuleList : List<Rule>
    {
    }

    public class TColor
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    public class TPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class PointList : List<TPoint>
    {
    }

    public class TPolygon
    {
        public bool Closed { get; set; }
        public TColor Color { get; set; }
        public TColor FillColor { get; set; }
        public PointList PointList { get; set; }
    }

    public class ObjectMotion
    {
        public TPolygon Path { get; set; }
        public double Speed { get; set; }
        public string SpeedUnit { get; set; }
    }

    public class AnalyticsObject
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool AlarmTrigger { get; set; }
        public TPolygon Polygon { get; set; }
        public ObjectMotion Motion { get; set; }
    }

    public class AnalyticsObjectList : List<AnalyticsObject>
    {
    }

    public class AnalyticsEvent : BaseEvent
    {
        public string Description { get; set; }
        public Vendor Vendor { get; set; }
        public RuleList RuleList { get; set; }
        public AnalyticsObjectList ObjectList { get; set; }
    }

    public class EventGroup
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
    }

    public class EventType
    {
        public Guid ID { get; set; }
        public Guid GroupID { get; set; }
        public string Message { get; set; }
        public Guid DefaultSourceKind { get; set; }
        public List<Guid> SourceKinds { get; set; }
    }
}
