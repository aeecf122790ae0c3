/*
 * Declares what a worker must provide: init sets it up with a live source item and its counter,
 * message and data-collection settings; generateAnalyticsEvent turns a decoded VCDObject and rule
 * details into an AnalyticsEvent; getEvents, isAlive and close complete the contract.
 */
using ipp_dotnet__vcd_decoder;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;

namespace IVA_MAD_Plugin
{
    public interface IIVA_workerThread
    {
       AnalyticsEvent generateAnalyticsEvent(
         string ruleName,
         string ruleType,
         uint ruleNumber,
         VCDObject vcaObject);

       void close();

       bool init(
        Item liveSource, 
        bool evaluateCounters, 
        uint counterSampleSeconds, 
        bool messageByType, 
        string message, 
        bool collectData,
        string objectPropertyFilter,
        uint collectionSampleSkip, 
        string alertMessage,
        string treeNodePath);

       long getEvents();

       bool isAlive();
    }
}
