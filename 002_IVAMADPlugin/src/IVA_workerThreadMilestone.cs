/*
 * Binds one camera item to its related metadata live source and turns decoded VCD packets into
 * analytics and counter events sent to the event server. init must run first: it picks the
 * camera's first related metadata item and starts it in live mode. It also creates the decoder, a
 * 15 s heartbeat timer and, if requested, a counter sampling timer. Each content packet restarts
 * the heartbeat and marks the worker alive; 15 s of silence after that sends one alert and clears
 * the alive flag. The counter timer only sets a flag, and counters go out on the next packet that
 * carries updates. The timers are System.Timers timers, so their handlers run on pool threads,
 * alongside the content handler and sharing its flags.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using ipp_dotnet__vcd_decoder;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Live;
using VideoOS.Platform.Messaging;

namespace IVA_MAD_Plugin
{
    // Worker class for the milestone event stream
    public class IVA_workerThreadMilestone : IIVA_workerThread
    {
        /// <summary>
        /// Camera item passed to a successful init.
        /// </summary>
        private Item _cameraItem;
        private MetadataLiveSource _metadataLiveSource;
        /// <summary>
        /// Number of analytics events built since the last init or close; returned by getEvents.
        /// Counter events are not counted.
        /// </summary>
        private long _count;
        private Timer _heartbeatTimer;
        private Timer _counterTimer;
        private CVCDDecoder _vcdDecoder;
        private EventSource _eventSource;
        /// <summary>
        /// Set by the content handler and cleared by the heartbeat handler. It starts false, so no
        /// alert is possible before the first packet arrives.
        /// </summary>
        private bool _isAlive;
        private bool _parseCounters;
        /// <summary>
        /// When null, decoded rule events are not sent at all; see the content handler.
        /// </summary>
        private string _eventMessage;
        private string _alertMessage;
        private string _treenodePath;
        /// <summary>
        /// Set at the start of init and cleared only when init succeeds.
        /// </summary>
        private bool _error;
        private bool _messageByType = false;

        /// <summary>
        /// These three colors are static, so every worker uses the same instances for its polygons.
        /// </summary>
        private static TColor SColorObject = new TColor
            // Analytic metadata object rectangle color (BGRA)
        {
            A = 255,
            B = 0,
            G = 0,
            R = 255
        };

        /// <summary>
        /// Alpha 40 of 255 makes the detection box fill mostly transparent.
        /// </summary>
        private static TColor SColorObjectFill = new TColor
            // Analytic metadata fill color for detection box
        {
            A = 40,
            B = 0,
            G = 0,
            R = 255
        };

        private static TColor SColorTraj = new TColor
            // Analytic metadata object motion path color
        {
            A = 255,
            B = 0,
            G = 255,
            R = 0
        };

        /// <summary>
        /// Gate for sending counters: set by init and by each counter timer tick, cleared when a
        /// batch is sent. At most one batch goes out per sampling interval, and the first packet
        /// with updates after init can send at once.
        /// </summary>
        private bool _sendCounters;

        /// <summary>
        /// Each resource is null-checked, so close also works after an init that returned early.
        /// </summary>
        public void close()
        {
            if (_metadataLiveSource != null)
            {
                _metadataLiveSource.LiveContentEvent -=
                    OnLiveContentEvent;
                _metadataLiveSource.ErrorEvent -=
                    OnErrorEvent;
                _metadataLiveSource.Close();
            }
            // A closed worker raises no heartbeat alarm and samples no counters.
            if (_heartbeatTimer != null)
                _heartbeatTimer.Stop();
            if (_counterTimer != null)
                _counterTimer.Stop();
            _count = 0;
            if (_vcdDecoder != null)
            {
                _vcdDecoder.Dispose();
                _vcdDecoder = null;
            }
        }

        /// <summary>
        /// Returns false, leaving _error true, if the item is not a camera-level item
        /// (FolderType.No), if it has no related metadata item, or if starting the live source or
        /// timers throws. It returns true only after the event source, messages and flags are
        /// stored and the heartbeat is running.
        /// </summary>
        public bool init(Item liveSource, bool evaluateCounters, uint counterSampleSeconds, bool messageByType, string message, bool collectData,
            string objectPropertyFilter, uint collectionSampleSkip, string alertMessage, string treeNodePath)
        {
            _error = true;
            // Only expecting camera live sources
            if (liveSource.FQID.FolderType != FolderType.No)
                return false;

            // Establish connection to metadata live source
            bool related = false;

            // The first related item of kind Metadata is used; any further ones are ignored.
            foreach (Item relatedItem in liveSource.GetRelated())
            {
                if (relatedItem.FQID.Kind == Kind.Metadata)
                {
                    _metadataLiveSource = new MetadataLiveSource(relatedItem);
                    related = true;
                    break;
                }
            }
            if (related == false)
                return false;

            _cameraItem = liveSource;

            // A decoder left from an earlier init is released before a new one is created below.
            if (_vcdDecoder != null)
            {
                _vcdDecoder.Dispose();
                _vcdDecoder = null;
            }


            {
                try
                {
                    // Live mode is requested before Init; the content and error handlers are
                    // attached afterwards.
                    _metadataLiveSource.LiveModeStart = true;
                    _metadataLiveSource.Init();
                    _metadataLiveSource.LiveContentEvent +=
                        OnLiveContentEvent;
                    _metadataLiveSource.ErrorEvent += OnErrorEvent;

                    _count = 0;
                    _vcdDecoder = new CVCDDecoder();

                    // lets make the heartbeat timer in 15 seconds 
                    _heartbeatTimer = new Timer();
                    // 15000 ms means an alert fires after 15 seconds without a metadata packet.
                    _heartbeatTimer.Interval = 15000;
                    _heartbeatTimer.Elapsed += _heartbeatTimer_Elapsed;
                    _heartbeatTimer.AutoReset = true;

                    if (evaluateCounters)
                    {
                        _counterTimer = new Timer();
                        // The seconds value is turned into milliseconds, e.g. 1 gives 1000 ms.
                        // With 0, the Interval setter throws ArgumentException, the catch below
                        // runs, and init returns false.
                        _counterTimer.Interval = counterSampleSeconds * 1000;
                        _counterTimer.Elapsed += _counterTimer_Elapsed;
                        _counterTimer.AutoReset = true;
                        _counterTimer.Start();
                        _sendCounters = true;
                    }
                }
                catch (Exception)
                {
                    _metadataLiveSource = null;
                    return false;
                }
                // All events sent by this worker name this source, built from the camera's FQID
                // and name.
                _eventSource = new EventSource()
                {
                    FQID = liveSource.FQID,
                    Name = liveSource.Name,
                    Description = "Metadata generator on a Ixdalin camera"
                };

                _eventMessage = message;
                _alertMessage = alertMessage;
                _parseCounters = evaluateCounters;
                _messageByType = messageByType;
                _treenodePath = treeNodePath;
                _error = false;

                // The heartbeat is started only once init has succeeded.
                _heartbeatTimer.Start();
                return true;
            }
        }

        private void _counterTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _sendCounters = true;
        }
        private void _heartbeatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // if the timer has elapsed the this method is called by the timer thread
            // the timer is restarted on every metadata packet, so getting here means
            // the metadata has stopped; issue the alert once per outage
            if (!_isAlive)
                return;

            // set to false to indicate that we have not had any metadata 
            _isAlive = false;

            // we create an alert event 
            BaseEvent baseEvent = new BaseEvent();

            // The alert has type "Error" and class "Alert", and it carries the alert message
            // configured in init.
            EventHeader eventHeader =
                new EventHeader
                {
                    ID = Guid.NewGuid(),
                    Type = "Error",
                    Timestamp = DateTime.Now,
                    Message = _alertMessage,
                    Source = _eventSource,
                    CustomTag = "IxdalinAnalyticsService",
                    Name = "No metadata provided",
                    Class = "Alert"
                };
            baseEvent.EventHeader = eventHeader;
            // Send to event server
            EnvironmentManager.Instance.SendMessage(
                new Message(MessageId.Server.NewEventCommand, baseEvent));
        }

        private void OnLiveStatusEvent(MetadataLiveSource arg1, LiveStatusEventArgs arg2)
        {
        }

        /// <summary>
        /// Attached in init and detached in close; its body is empty, so errors reported by the
        /// live source produce no event or log entry.
        /// </summary>
        private void OnErrorEvent(MetadataLiveSource sender, Exception exception)
        {
        }

        /// <summary>
        /// Called for every metadata packet. Sending failures are logged per event, but a malformed
        /// base64 payload throws FormatException out of this handler.
        /// </summary>
        private void OnLiveContentEvent(MetadataLiveSource sender, MetadataLiveContent e)
        {
            // Stop followed by Start restarts the full 15 s countdown, so the heartbeat only
            // elapses after 15 s with no packet.
            _heartbeatTimer.Stop();
            _heartbeatTimer.Start();
            // indicate that this plugin has seen some metadata 
            _isAlive = true;

            // A packet with no content still counts as a sign of life but is not decoded.
            if (e.Content == null)
                return;
            // Retrieve VCD XML encoded data stream from content object
            string content = e.Content.GetMetadataString();

            // IndexOf finds the first occurrence of each tag; a packet missing either tag is
            // ignored.
            int start = content.IndexOf("<OriginalData>");
            int stop = content.IndexOf("</OriginalData>");
            if (start == -1 || stop == -1)
                return;
            // Extract base64 encoded VCD packet
            string vcd = content.Substring(start + 14, stop - (start + 14));
            // Decode base64 packet
            byte[] data = Convert.FromBase64String(vcd);
            // Decode VCD packet and extract events and objects
            if (_vcdDecoder.decodePacket(data) == false)
            {
                EnvironmentManager.Instance.Log(true, "IVA_MAD_worker", "Error while decoding VCD" + _vcdDecoder.lastError(), null);
                return;
            }

            // Rule events are sent only when a message was configured. The object each event
            // refers to is looked up by its object number and may be null, which
            // generateAnalyticsEvent handles.
            if (_eventMessage != null && (_vcdDecoder.getEvents().Count > 0))
            {
                foreach (var vcdEvent in _vcdDecoder.getEvents())
                {
                    var name = vcdEvent.m_ruleName;
                    var type = vcdEvent.m_ruleType;
                    var number = vcdEvent.m_ruleNumber;
                    var objectNo = vcdEvent.m_Object;
                    VCDObject vcdObject = _vcdDecoder.getObject(objectNo);
                    // A failing send is logged and the loop goes on with the next event.
                    try
                    {
                        EnvironmentManager.Instance.SendMessage(
                            new Message(MessageId.Server.NewEventCommand, generateAnalyticsEvent(name, type, number, vcdObject)));
                    }
                    catch (Exception ex)
                    {
                        EnvironmentManager.Instance.Log(true, "IVA_MAD_worker", "Error while sending an analytics event: " + ex.Message, null);
                    }
                }
            }
            // All three must hold: counters were requested in init, the decoder knows at least one
            // counter, and the sampling timer has set the gate.
            if (_parseCounters && (_vcdDecoder.getCounters().Keys.Count > 0) && _sendCounters) // only do at one second intervals 
            {
                // Without counter updates the gate stays set, so the next packet tries again.
                if (_vcdDecoder.counterUpdates())
                {
                    // The gate and the decoder's counter state are reset before sending; then
                    // every known counter is sent, not only those that changed.
                    _sendCounters = false;
                    _vcdDecoder.resetCounterState();

                    foreach (var counter in _vcdDecoder.getCounters())
                    {
                        try
                        {
                            EnvironmentManager.Instance.SendMessage(
                                new Message(MessageId.Server.NewEventCommand, generateCounterEvent(counter.Key, counter.Value.m_name, counter.Value.m_type, counter.Value.m_value)));
                        }
                        catch (Exception ex)
                        {
                            EnvironmentManager.Instance.Log(true, "IVA_MAD_worker", "Error while sending a counter event: " + ex.Message, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one counter event. For id 3, name "People" and value 42, the description is
        /// "CounterID #3 Value: 42", the rule name is "People: 42", and the custom tag becomes
        /// "Cam1;3;People;42" for a camera named Cam1.
        /// </summary>
        private object generateCounterEvent(byte id, string name, string type, uint value)
        {
            var eventHeader =
                           new EventHeader
                           {
                               ID = Guid.NewGuid(),
                               Type = type,
                               Timestamp = DateTime.Now,
                               Message = IVA_MAD_PluginDefinition.EventMessageCounter,
                               Source = _eventSource,
                               CustomTag = "IxdalinAnalyticsService",
                               Name = name,
                               Class = "IxdalinAnalyticsService_Counter",
                               Version = "1.1"
                           };
            AnalyticsEvent analyticsEvent = new AnalyticsEvent
            {
                EventHeader = eventHeader,
                Description = "CounterID #" + id + " Value: " + value,
                Vendor = new Vendor
                {
                    Name = "Example Vendor Inc."
                }
            };

            analyticsEvent.RuleList = new RuleList();
            analyticsEvent.RuleList.Add(new Rule()
            {
                Name = name + ": " + value,
                Type = name,
                ID = Guid.Empty
            });
            // This replaces the fixed custom tag set in the initializer above; the header object
            // is the one the event already holds.
            eventHeader.CustomTag = this._eventSource.Name + ";" + id + ";" + name + ";" + value;
            return analyticsEvent;
        }

        /// <summary>
        /// Builds one analytics event for a decoded rule event and raises _count, whether or not
        /// the send that follows succeeds.
        /// </summary>
        public AnalyticsEvent generateAnalyticsEvent(string ruleName, string ruleType, uint ruleNumber, VCDObject vcdObject)
        {
            _count++;

            string message = _eventMessage;

            // With messageByType, the rule type replaces the configured message, so each rule type
            // can be told apart downstream.
            if (_messageByType)
            {
                message = ruleType;
            }

            var eventHeader =
                new EventHeader
                {
                    ID = Guid.NewGuid(),
                    Type = ruleType,
                    Timestamp = DateTime.Now,
                    Message = message,
                    Source = _eventSource,
                    CustomTag = "IxdalinAnalyticsService",
                    Name = ruleName,
                    Class = "IxdalinAnalyticsService_Analytics",
                    Version = "1.1"
                };

            AnalyticsEvent analyticsEvent = new AnalyticsEvent
            {
                EventHeader = eventHeader,
                Description = "Camera Rule #" + ruleNumber + ": " + ruleName + " - " + ruleType,
                Vendor = new Vendor
                {
                    Name = "Example Vendor Inc."
                }
            };

            // Map VCD rule number to VMS rule entry for debugging purposes
            // Display rule number/name
            eventHeader.CustomTag = this._eventSource.Name + ";" + ruleNumber + ";" + ruleName + ";" + ruleType;

            analyticsEvent.RuleList = new RuleList();
            analyticsEvent.RuleList.Add(new Rule()
            {
                Name = ruleName,
                Type = "#" + ruleNumber + ": " + ruleName,
                ID = Guid.Empty
            });

            analyticsEvent.ObjectList = new AnalyticsObjectList();

            // The event always holds exactly one object; when the object is null, it keeps an
            // empty ID and no description, shape or motion.
            AnalyticsObject analyticsObject = new AnalyticsObject()
            {
                ID = Guid.Empty,
                AlarmTrigger = true
            };


            if (vcdObject != null)
            {
                analyticsObject.Description = vcdObject.m_class;
                var points = vcdObject.getShape();
                // Each shape point is an (x, y) pair clamped to [0, 1]. It is added twice, the
                // second copy shifted by 0.001 and clamped again, e.g. (0.5, 0.2) gives (0.5, 0.2)
                // and (0.501, 0.201), while (1.0, 0.3) gives (1.0, 0.3) and (1.0, 0.301).
                if (points.Count > 0)
                {
                    // rendering a dual line base rectangle for the new metadata renderer filter
                    var pointLst = new PointList();
                    foreach (var point in points)
                    {
                        pointLst.Add(new TPoint
                        {
                            X = Math.Min(Math.Max(0.0, point.Key), 1.0),
                            Y = Math.Min(Math.Max(0.0, point.Value), 1.0)
                        });
                        pointLst.Add(new TPoint
                        {
                            X = Math.Min(Math.Max(0.0, point.Key + 0.001), 1.0),
                            Y = Math.Min(Math.Max(0.0, point.Value + 0.001), 1.0)
                        });
                    }

                    analyticsObject.Polygon = new TPolygon()
                    {
                        Closed = true,
                        Color = SColorObject,
                        PointList = pointLst,
                        FillColor = SColorObjectFill
                    };

                }

                var traj = vcdObject.getTrajectory();
                if (traj.Count > 0)
                {
                    // rendering a dual line base rectangle for the new metadata renderer filter
                    var pointLst = new PointList();
                    foreach (var point in traj)
                    {
                        // After clamping, both values are at least 0, so the sum is 0 only when
                        // both are 0. Points at the origin, or with both values negative, are
                        // dropped.
                        var pX = Math.Min(Math.Max(0.0, point.Key), 1.0);
                        var pY = Math.Min(Math.Max(0.0, point.Value), 1.0);

                        if (pX + pY > 0)
                        {
                            pointLst.Add(new TPoint
                            {
                                X = pX,
                                Y = pY
                            });
                            // Unlike the shape, this shifted copy is not clamped, so a point at
                            // 1.0 gives 1.001.
                            pointLst.Add(new TPoint
                            {
                                X = pX + 0.001,
                                Y = pY + 0.001
                            });
                        }
                    }

                    // The path is an open polygon drawn in the trajectory color.
                    analyticsObject.Motion = new ObjectMotion();
                    analyticsObject.Motion.Path = new TPolygon()
                    {
                        Closed = false,
                        Color = SColorTraj,
                        PointList = pointLst
                    };

                    // also added changes to render the VCD causal velocity in the rest api
                    analyticsObject.Motion.Speed = vcdObject.m_speed;
                    // A speed of exactly 0 is labeled "not valid" instead of "m/s".
                    if (analyticsObject.Motion.Speed != 0)
                        analyticsObject.Motion.SpeedUnit = "m/s";
                    else
                        analyticsObject.Motion.SpeedUnit = "not valid";
                }

                // The object's name is its VCD object id as text.
                analyticsObject.Name = vcdObject.m_objectId.ToString();
            }

            analyticsEvent.ObjectList.Add(analyticsObject);

            return analyticsEvent;
        }

        public long getEvents()
        {
            return _count;
        }

        /// <summary>
        /// False before the first packet and again after 15 s without one, until the next packet
        /// arrives.
        /// </summary>
        public bool isAlive()
        {
            return _isAlive;
        }
    }
}
