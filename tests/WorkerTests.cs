/*
 * Tests IVA_workerThreadMilestone against the camera stream files of a TestSite. Start resolves a
 * camera item by id, calls init with the chosen counter, sampling and message options and the
 * heartbeat alarm message, and asserts that init succeeded. Most tests append packets with
 * TestSite.Send, wait for lines in the events log, and call close before their final checks.
 * Others call generateAnalyticsEvent directly, with a packet decoded by CVCDDecoder, to check an
 * event's message and object shape without going through a stream.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using IVA_MAD_Plugin;
using ipp_dotnet__vcd_decoder;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using Xunit;

namespace IVA_MAD.Tests
{
    /// <summary>
    /// IVA_workerThreadMilestone on packets written to a camera's stream file.
    /// </summary>
    public class WorkerTests
    {
        internal static Item Camera(string id)
        {
            // Looks the item up by object id alone.
            return Configuration.Instance.GetItem(new FQID { ObjectId = new Guid(id) });
        }

        private static IVA_workerThreadMilestone Start(string camera, bool counters = false, uint sampleSeconds = 0,
            bool messageByType = false, string message = "Configured message")
        {
            var worker = new IVA_workerThreadMilestone();
            Assert.True(worker.init(Camera(camera), counters, sampleSeconds, messageByType, message, false, "", 0,
                IVA_MAD_PluginDefinition.EventMessageHeartbeatAlarm, "node"));
            return worker;
        }

        [Fact]
        public void RuleEventIsSentWithTheObjectShapeAndPath()
        {
            using (var site = new TestSite())
            {
                IVA_workerThreadMilestone worker = Start(TestSite.Entrance);
                // An object record with id 4, then an event record that refers to object 4. The
                // single event is expected to fill four log lines: the header first and the object
                // line fourth.
                site.Send("entrance", "object|4|person|1.5|0.1,0.2 0.3,0.2|0.2,0.1", "event|7|Door|2|4");
                Assert.True(TestSite.WaitFor(() => site.Events().Length == 4));
                Assert.Equal(1, worker.getEvents());
                worker.close();
                string[] events = site.Events();
                Assert.Contains("Message=\"Configured message\" Name=\"Door\" Type=\"Line crossing\"", events[0]);
                Assert.Contains("Source=\"Ixdalin Entrance\"", events[0]);
                // Each polygon and path point is followed by a copy shifted by 0.001 on both axes,
                // so 0.1,0.2 yields 0.1,0.2 0.101,0.201.
                Assert.Equal("  Object: 4 (person) polygon 0.1,0.2 0.101,0.201 0.3,0.2 0.301,0.201 path 0.2,0.1 0.201,0.101 speed 1.5 m/s", events[3]);
            }
        }

        [Fact]
        public void MalformedPacketIsSkippedAndTheNextOneDecoded()
        {
            using (var site = new TestSite())
            {
                IVA_workerThreadMilestone worker = Start(TestSite.Entrance);
                // A first packet that the worker must skip, per the test name, followed by a valid
                // one.
                site.Send("entrance", "event|1|Door|77|4");
                site.Send("entrance", "event|2|Gate|3|4");
                Assert.True(TestSite.WaitFor(() => site.Events().Length > 0));
                // Gives a wrongly accepted first packet time to show up before the events are
                // counted.
                Thread.Sleep(300);
                Assert.Equal(1, worker.getEvents());
                worker.close();
                Assert.Contains("Name=\"Gate\" Type=\"Loitering\"", site.Events()[0]);
            }
        }

        [Fact]
        public void MessageIsTheConfiguredOneOrTheRuleTypeWhenTypeSpecific()
        {
            using (new TestSite())
            {
                IVA_workerThreadMilestone general = Start(TestSite.Entrance);
                IVA_workerThreadMilestone byType = Start(TestSite.Parking, messageByType: true);
                // With messageByType false, the configured text is used; with true, the rule type
                // becomes the message.
                Assert.Equal("Configured message", general.generateAnalyticsEvent("Door", "Loitering", 1, null).EventHeader.Message);
                Assert.Equal("Loitering", byType.generateAnalyticsEvent("Door", "Loitering", 1, null).EventHeader.Message);
                general.close();
                byType.close();
            }
        }

        [Fact]
        public void ShapeAndPathAreClampedAndAnUnknownObjectHasNone()
        {
            using (new TestSite())
            {
                IVA_workerThreadMilestone worker = Start(TestSite.Entrance);
                var decoder = new CVCDDecoder();
                // Coordinates outside 0..1, such as -0.5 and 1.5, must come out as 0 and 1, and a
                // zero speed must carry the unit "not valid". The expected arrays hold the x,y
                // pairs flattened in order.
                Assert.True(decoder.decodePacket(System.Text.Encoding.UTF8.GetBytes("object|1|car|0|-0.5,1.5|0,0 1.2,0.5")));
                AnalyticsObject shaped = worker.generateAnalyticsEvent("Zone", "Object in field", 1, decoder.getObject(1)).ObjectList.Single();
                Assert.Equal(new[] { 0, 1, 0, 1.0 }, shaped.Polygon.PointList.SelectMany(p => new[] { p.X, p.Y }).ToArray());
                Assert.Equal(new[] { 1, 0.5, 1.001, 0.501 }, shaped.Motion.Path.PointList.SelectMany(p => new[] { p.X, p.Y }).ToArray());
                Assert.Equal("not valid", shaped.Motion.SpeedUnit);
                // A null object still yields one entry in the object list, with no polygon and no
                // motion.
                AnalyticsObject unknown = worker.generateAnalyticsEvent("Zone", "Object in field", 1, null).ObjectList.Single();
                Assert.Null(unknown.Polygon);
                Assert.Null(unknown.Motion);
                worker.close();
            }
        }

        [Fact]
        public void ChangedCountersAreSentAtMostOncePerSampleInterval()
        {
            using (var site = new TestSite())
            {
                // Counters on, with a 1 s sample interval and no configured message.
                IVA_workerThreadMilestone worker = Start(TestSite.Entrance, counters: true, sampleSeconds: 1, message: null);
                site.Send("entrance", "counter|1|In|people|3");
                // Two values within one interval: only the first, 3, may go out at once.
                site.Send("entrance", "counter|1|In|people|4");
                Assert.True(TestSite.WaitFor(() => site.Events().Length > 0));
                Thread.Sleep(1300);
                // After the interval, the changed value 4 must be sent as the second counter
                // event.
                site.Send("entrance", "counter|1|In|people|4");
                Assert.True(TestSite.WaitFor(() => site.Headers(IVA_MAD_PluginDefinition.EventMessageCounter).Length == 2));
                Thread.Sleep(1300);
                // Repeating an unchanged value in a later interval must send nothing, so the count
                // stays at 2.
                site.Send("entrance", "counter|1|In|people|4");
                Thread.Sleep(800);
                worker.close();
                string[] counters = site.Headers(IVA_MAD_PluginDefinition.EventMessageCounter);
                Assert.Equal(2, counters.Length);
                Assert.Contains("CustomTag=\"Ixdalin Entrance;1;In;3\"", counters[0]);
                Assert.Contains("CustomTag=\"Ixdalin Entrance;1;In;4\"", counters[1]);
                Assert.Empty(site.Headers("Configured message"));
            }
        }

        [Fact]
        public void HeartbeatAlarmComesOnceAfterMetadataStopsAndNeverForASilentCamera()
        {
            using (var site = new TestSite())
            {
                IVA_workerThreadMilestone talking = Start(TestSite.Entrance);
                IVA_workerThreadMilestone silent = Start(TestSite.Parking);
                // Two workers watch the entrance stream. One of them is closed once it is alive,
                // so only the talking worker can raise the entrance alarm.
                IVA_workerThreadMilestone closed = Start(TestSite.Entrance);
                site.Send("entrance", "counter|1|In|people|3");
                Assert.True(TestSite.WaitFor(() => talking.isAlive() && closed.isAlive()));
                closed.close();
                // Waits up to 17 s for the single alarm, after which the talking worker must no
                // longer report itself alive.
                Assert.True(TestSite.WaitFor(() => site.Headers(IVA_MAD_PluginDefinition.EventMessageHeartbeatAlarm).Length == 1, 17));
                Assert.False(talking.isAlive());
                // Firing the private heartbeat handler again by reflection must not raise a second
                // alarm. The silent parking worker never received metadata, so it never alarms.
                typeof(IVA_workerThreadMilestone).GetMethod("_heartbeatTimer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(talking, new object[] { null, null });
                Thread.Sleep(500);
                talking.close();
                silent.close();
                string[] alarms = site.Headers(IVA_MAD_PluginDefinition.EventMessageHeartbeatAlarm);
                Assert.Single(alarms);
                Assert.Contains("Name=\"No metadata provided\" Type=\"Error\" Class=\"Alert\"", alarms[0]);
                Assert.Contains("Source=\"Ixdalin Entrance\"", alarms[0]);
            }
        }
    }
}
