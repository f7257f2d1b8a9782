using System;
using System.Windows;

using System.Linq;

using MIREVEX.Config;
using MIREVEX.EdgeModule.Communication;

namespace ALLELIN.EdgeUpdater
{
    //these definitions have to match structure in the edgecomm.cs
    /// <summary>
    /// Platform type
    /// </summary>
    public enum PlatformType
    {
        PlatformTypeEg5Loader = -3, //!< @c EG5 loader code running on the device
        PlatformTypeEg4Loader = -2, //!< @c EG4+ loader code running on the device
        PlatformTypeInvalid = -1,   //!< Device platform is not valid
        PlatformTypeEg4 = 2,        //!< Device platform is @c EG4+, also matches hex file name
        PlatformTypeEg5 = 4,       //!< Device platform is @c EG5, also matches hex file name
        PlatformTypeEg5a = 5,      //!< Device platform is @c EG5a
        PlatformTypeEg45 = 6, //!< Device platform is EG4+/EG5 (firmware must support either one)
        PlatformTypeLast = 7   //!< a non valid value to use as a refernce for checkin ranges
    };

    public enum PlatformIndex
    {
        PlatformIndexInvalid = -1, //!< Invalid platform index @note NEVER stored in database
        PlatformIndexEg4 = 0,      //!< Index for @c EG4+ platform parameters
        PlatformIndexEg5 = 1,      //!< Index for @c EG5 platform parameters
        PlatformIndexEg5a = 2,     //!< Index for @c EG5a platform parameters
        PlatformIndexEg45 = 3,     //!< Index for @c EG45 platform parameters
        PlatformIndexLast = 4      //!< Index used for loops to control
    };

    public enum CrawlRptState
    {
        CrawlStateStart = 0,
        CrawlStateThreadStart = 1,
        CrawlStateOpenDock = 2,
        CrawlStateBay1Chk = 3,
        CrawlStateBay2Chk = 4,
        CrawlStateBay3Chk = 5,
        CrawlStateBay4Chk = 6,
        CrawlStateBay5Chk = 7,
        CrawlStateBay1EnterMon = 8,
        CrawlStateBay1Erase = 9,
        CrawlStateBay1Program = 10,
        CrawlStateBay1Jump = 11,
        CrawlStateBay2EnterMon = 12,
        CrawlStateBay2Erase = 13,
        CrawlStateBay2Program = 14,
        CrawlStateBay2Jump = 15,
        CrawlStateBay3EnterMon = 16,
        CrawlStateBay3Erase = 17,
        CrawlStateBay3Program = 18,
        CrawlStateBay3Jump = 19,
        CrawlStateBay4EnterMon = 20,
        CrawlStateBay4Erase = 21,
        CrawlStateBay4Program = 22,
        CrawlStateBay4Jump = 23,
        CrawlStateBay5EnterMon = 24,
        CrawlStateBay5Erase = 25,
        CrawlStateBay5Program = 26,
        CrawlStateBay5Jump = 27,
        CrawlStateDone = 28,
        CrawlStateError = 29,
        CrawlStateLast = 30,
        CrawlStateStepsPerBay = CrawlStateBay2EnterMon - CrawlStateBay1EnterMon, // states of one bay's programming
        CrawlStateCount = CrawlStateDone // the states a crawl reports before it is done
    };

    public enum EDGE_DEVICE_STATE
    {
        /// <summary>
        /// This is the initial state of the device. 
        /// <para>Set this state value to indicate that the device is the default (not yet connected) state.</para>
        /// <para>Set the charger parameters state 0 (EdgeStateUninitialized) to indicate the charger parameters have not been filled from a controller</para>
        /// <para>Set the device platform to @c PlatformTypeInvalid to indicate the device platform in unknown</para>
        /// </summary>
        EdgeStateUninitialized = 0,

        /// <summary>
        /// Set this state value to indicate errors after the device is connected for edge operations regardless of the condition (connected, booting, etc.).
        /// </summary>
        EdgeStateError,

        /// <summary>
        /// Set this value to indicate the device is disconnected (removed or power is removed)
        /// </summary>
        EdgeStateDisconnected,

        /// <summary>
        /// Set this value to indicate connection is valid and running (after pressing the start button)
        /// </summary>
        EdgeStateConnected,

        /// <summary>
        /// Set this value to indicate the device is getting a BOOT_PTR packet and is evaluating the code reset vector (head to monitor or application)
        /// </summary>
        EdgeStateBooting,

        /// <summary>
        /// Set this value to indicate the device is functional and idle, it can be unlocked or locked disregarding the application natures choice.
        /// </summary>
        EdgeStateRunning,

        /// <summary>
        /// Set this value to indicate the device is in erase mode
        /// </summary>
        EdgeStateErasing,

        /// <summary>
        /// Set this value to indicate the device is in writing mode (of the application code)
        /// </summary>
        EdgeStateProgramming,

        /// <summary>
        /// Set this value to indicate the device is getting the serial number.
        /// </summary>
        EdgeStateSerialNum,

        /// <summary>
        /// Set this value to indicate the device is going through verification
        /// </summary>
        EdgeStateVerifying

    };

    /// <summary>
    /// struct to describe the edge dock state as seen when the dock starting state happens
    /// </summary>
    public struct DOCK_INFO
    {
        public DevicePresentState IsPresent;

        /// <summary>
        /// if we found something that responds like we understanc. It's a platform already executing code
        /// </summary>
        public PlatformType ModelType;

        /// <summary>
        /// Firmware revision string
        /// </summary>
        public FW_REVISION Revision;

        /// <summary>
        /// Edge serial number like EG0000
        /// </summary>
        public string EdgeSerialNum;

        /// <summary>
        /// Progress
        /// </summary>
        public int Progress;

    };


    /// <summary>
    /// Firmware version struct
    /// </summary>
    public struct FW_REVISION
    {
        /// <summary>
        /// '1' for local, '2' for production
        /// </summary>
        public char Release;
        /// <summary>
        /// firmware test version
        /// </summary>
        public char MajRev;
        /// <summary>
        /// Firmware development revision
        /// </summary>
        public char MinRev;
        /// <summary>
        /// fw Build char aa testing beta
        /// </summary>
        public char Build;
    };

    /// <summary>
    /// Presence state
    /// </summary>
    public enum DevicePresentState
    {
        EdgeUnknown = 0,   //not determined yet  
        EdgeNotPresent,    //not present       
        EdgeNeedsUpdating, //needs updating
        EdgeEnteringMonitor,
        EdgeErasing,
        EdgeProgramming,
        EdgeBooting,
        EdgeUpToDate, //all done
        EdgeCommError, //communication errors with prompt and responses
        EdgeChargerError, //like ft error?       
        EdgeRemoved,
        EdgePresentLast
    };

    public enum EDGE_DOCK_TYPE
    {
        UnknownDevice,     //hub is atached but no device inside
        EdgeDockSingleBay, //single bay allelin dock model label allelin 100
        EdgeDockFiveBay,   //five bay allelin dock model label allelin 500
        EdgeDockLast    //not valid for type
    };

    public interface IEdgeUpdaterView
    {
        string[] LoadFirmwareFromSource(PlatformType type, string deviceSerialNumber, int bayIndex, ref string firmwareVersion);
        void ProcessStartedCrawling();
        void AddDumpString(string message);
        void SetBayNoteText(int bayID, string noteText);
        void SetBayRevText(int bayID, string revText);
        void SetBayProgress(int bayID, int progress);
        void SetBaySNText(int bayID, string snText);
        void ProcessCompletedCrawling();
        void UpdateEdgeView();
    }


}
