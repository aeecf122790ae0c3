// Stand-in for the maker's metadata decoder library (ipp_dotnet__vcd_decoder). The maker's
// packet format is not known here; this stand-in decodes a plain format of its own:
//
// A packet is UTF-8 text, one record per line, fields separated by '|'. Empty lines are skipped.
//   object|<id>|<class>|<speed>|<shape>|<trajectory>
//       a point list is "x,y" pairs separated by spaces, for example "0.1,0.2 0.4,0.2"; it may be empty
//   event|<rule number>|<rule name>|<alarm type number>|<object id>
//       the alarm type number is a key of CVCDAlarmTypeHelper.getAlarmTypes()
//   counter|<id 0-255>|<name>|<type>|<value>
// Numbers use the invariant culture. Objects and events belong to one packet; counters keep their
// last value across packets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ipp_dotnet__vcd_decoder
{
    /// <summary>
    /// One rule event of a packet.
    /// </summary>
    public class CVCDEvent
    {
        public uint m_ruleNumber;
        public string m_ruleName;
        public string m_ruleType;
        public uint m_Object;
    }

    /// <summary>
    /// One counter; its value is the last one decoded.
    /// </summary>
    public class CVCDCounter
    {
        public string m_name;
        public string m_type;
        public uint m_value;
    }

    /// <summary>
    /// One object of a packet, with its shape and trajectory as x,y points.
    /// </summary>
    public class VCDObject
    {
        public uint m_objectId;
        public string m_class;
        public double m_speed;
        internal List<KeyValuePair<double, double>> m_shape;
        internal List<KeyValuePair<double, double>> m_trajectory;

        public List<KeyValuePair<double, double>> getShape()
        {
            return m_shape;
        }

        public List<KeyValuePair<double, double>> getTrajectory()
        {
            return m_trajectory;
        }
    }

    public class CVCDAlarmType
    {
        public Guid m_uid;
        public string m_name;
    }

    /// <summary>
    /// The alarm types that the decoder knows, keyed by their number in a packet.
    /// </summary>
    public static class CVCDAlarmTypeHelper
    {
        private static readonly Dictionary<uint, CVCDAlarmType> AlarmTypes = new Dictionary<uint, CVCDAlarmType>
        {
            { 1, new CVCDAlarmType { m_uid = new Guid("6b0e8f3a-52c1-4d0e-9a57-0d8e1c3f7a01"), m_name = "Object in field" } },
            { 2, new CVCDAlarmType { m_uid = new Guid("6b0e8f3a-52c1-4d0e-9a57-0d8e1c3f7a02"), m_name = "Line crossing" } },
            { 3, new CVCDAlarmType { m_uid = new Guid("6b0e8f3a-52c1-4d0e-9a57-0d8e1c3f7a03"), m_name = "Loitering" } },
            { 4, new CVCDAlarmType { m_uid = new Guid("6b0e8f3a-52c1-4d0e-9a57-0d8e1c3f7a04"), m_name = "Idle object" } },
            { 5, new CVCDAlarmType { m_uid = new Guid("6b0e8f3a-52c1-4d0e-9a57-0d8e1c3f7a05"), m_name = "Removed object" } }
        };

        public static Dictionary<uint, CVCDAlarmType> getAlarmTypes()
        {
            return AlarmTypes;
        }
    }

    public class CVCDDecoder : IDisposable
    {
        private readonly List<CVCDEvent> _events = new List<CVCDEvent>();
        private readonly Dictionary<uint, VCDObject> _objects = new Dictionary<uint, VCDObject>();
        private readonly Dictionary<byte, CVCDCounter> _counters = new Dictionary<byte, CVCDCounter>();
        private bool _counterUpdates;
        private string _lastError = "";

        /// <summary>
        /// Decodes one packet; false when a record is malformed, and lastError() names it.
        /// </summary>
        public bool decodePacket(byte[] data)
        {
            _events.Clear();
            _objects.Clear();
            string[] lines = Encoding.UTF8.GetString(data).Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim('\r');
                if (line.Length == 0)
                    continue;
                try
                {
                    decodeRecord(line.Split('|'));
                }
                catch (FormatException ex)
                {
                    _lastError = "line " + (i + 1) + ": " + ex.Message;
                    _events.Clear();
                    _objects.Clear();
                    return false;
                }
            }
            return true;
        }

        private void decodeRecord(string[] f)
        {
            switch (f[0])
            {
                case "object":
                    expectFields(f, 6);
                    uint id = parseUInt(f[1]);
                    _objects[id] = new VCDObject
                    {
                        m_objectId = id,
                        m_class = f[2],
                        m_speed = parseDouble(f[3]),
                        m_shape = parsePoints(f[4]),
                        m_trajectory = parsePoints(f[5])
                    };
                    break;
                case "event":
                    expectFields(f, 5);
                    CVCDAlarmType alarmType;
                    if (!CVCDAlarmTypeHelper.getAlarmTypes().TryGetValue(parseUInt(f[3]), out alarmType))
                        throw new FormatException("unknown alarm type " + f[3]);
                    _events.Add(new CVCDEvent
                    {
                        m_ruleNumber = parseUInt(f[1]),
                        m_ruleName = f[2],
                        m_ruleType = alarmType.m_name,
                        m_Object = parseUInt(f[4])
                    });
                    break;
                case "counter":
                    expectFields(f, 5);
                    byte counterId;
                    if (!byte.TryParse(f[1], NumberStyles.None, CultureInfo.InvariantCulture, out counterId))
                        throw new FormatException("counter id is not 0-255: " + f[1]);
                    uint value = parseUInt(f[4]);
                    CVCDCounter counter;
                    if (!_counters.TryGetValue(counterId, out counter) || counter.m_value != value)
                        _counterUpdates = true;
                    _counters[counterId] = new CVCDCounter { m_name = f[2], m_type = f[3], m_value = value };
                    break;
                default:
                    throw new FormatException("unknown record " + f[0]);
            }
        }

        private static void expectFields(string[] f, int count)
        {
            if (f.Length != count)
                throw new FormatException(f[0] + " needs " + count + " fields, has " + f.Length);
        }

        private static uint parseUInt(string text)
        {
            uint value;
            if (!uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value))
                throw new FormatException("not a number: " + text);
            return value;
        }

        private static double parseDouble(string text)
        {
            double value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw new FormatException("not a number: " + text);
            return value;
        }

        private static List<KeyValuePair<double, double>> parsePoints(string text)
        {
            var points = new List<KeyValuePair<double, double>>();
            foreach (string point in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] xy = point.Split(',');
                if (xy.Length != 2)
                    throw new FormatException("not an x,y point: " + point);
                points.Add(new KeyValuePair<double, double>(parseDouble(xy[0]), parseDouble(xy[1])));
            }
            return points;
        }

        public string lastError()
        {
            return _lastError;
        }

        public List<CVCDEvent> getEvents()
        {
            return _events;
        }

        /// <summary>
        /// The object of this packet with that id, or null.
        /// </summary>
        public VCDObject getObject(uint objectNo)
        {
            VCDObject vcdObject;
            _objects.TryGetValue(objectNo, out vcdObject);
            return vcdObject;
        }

        public Dictionary<byte, CVCDCounter> getCounters()
        {
            return _counters;
        }

        /// <summary>
        /// True when a counter came or changed its value since resetCounterState().
        /// </summary>
        public bool counterUpdates()
        {
            return _counterUpdates;
        }

        public void resetCounterState()
        {
            _counterUpdates = false;
        }

        public void Dispose()
        {
            _events.Clear();
            _objects.Clear();
            _counters.Clear();
        }
    }
}
