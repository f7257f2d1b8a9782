/*
 * Finds a dock through the FTD2XX driver and tells single-bay from five-bay docks by the vendor
 * and product IDs read from its EEPROM. A thread-pool thread then probes each bay over serial,
 * reads each unit's model, revision and serial number, and reflashes units with older firmware by
 * sending S-record lines to their boot loader. The worker and the caller share one CRAWL_CONTEXT:
 * the worker advances CurrentState and fills the per-bay Dock entries, and ProcessCrawlProgress
 * replays each state from ReportedState up to CurrentState into the view. InitCrawlContext must
 * run before StartCrawling because it sets DockSerialNumber and DockType, and every serial helper
 * goes through the one _ftHandle field.
 */
using System;
using System.Threading;
using System.IO;
using System.Collections.Generic;

using MIREVEX.EdgeModule.Communication;

namespace ALLELIN.EdgeUpdater
{
    // ----- 
    // Controller definition
    // -----
    public class EdgeUpdateController
    {
        #region Constants
        private const int MAX_PATH = 256;
        /// <summary>
        /// Number of bay slots InitCrawlContext resets, and the bay count CrawlThread probes on a
        /// five-bay dock; a single-bay dock uses slot 0.
        /// </summary>
        private const int EDGEDOCK_MAX_BAYS = 5;
        /// <summary>
        /// Compared with the vendor ID read from EEPROM word 1. Together with EDGE_SINGLE_BAY_PID
        /// or EDGE_FIVE_BAY_PID it chooses DockType in InitCrawlContext, and any other ID pair is
        /// logged as an unknown device.
        /// </summary>
        private const int QUEST_VID_ID = 4876;
        private const int EDGE_SINGLE_BAY_PID = 6;
        private const int EDGE_FIVE_BAY_PID = 7;
        /// <summary>
        /// Used two ways: as the bit mask tested against the modem status to decide whether a bay
        /// holds a unit, and as the mode argument of every FT_SetBitMode call that selects a bay.
        /// </summary>
        private const int MODEM_STATUS_DSR_FLAG = 32;
        /// <summary>
        /// Flow-control values for FT_SetFlowControl; FTDI_Setup passes FT_FLOW_NONE.
        /// </summary>
        private const int FT_FLOW_NONE = 0;
        private const int FT_FLOW_RTS_CTS = 256;
        private const int FT_FLOW_DTR_DSR = 512;
        private const int FT_FLOW_XON_XOFF = 1024;
        /// <summary>
        /// GetBytes counts this timeout in 10 ms polls, so 100 allows roughly one second of waiting
        /// for a command reply.
        /// </summary>
        private const uint READ_COMMAND_TIMEOUT = 100;
        /// <summary>
        /// Roughly 50 ms (5 polls of 10 ms) to collect the reply to an ordinary S-record line
        /// during programming.
        /// </summary>
        private const uint READ_UPDATE_TIMEOUT = 5;
        /// <summary>
        /// Roughly 500 ms (50 polls) for the reply to the final S9 line, which gets more time than
        /// the other lines.
        /// </summary>
        private const uint READ_UPDATE_TIMEOUT_LAST = 50;
        /// <summary>
        /// OR'd together (value 3) so that FT_Purge empties both the receive and the transmit
        /// queue.
        /// </summary>
        private const int FT_PURGE_RX = 1;
        private const int FT_PURGE_TX = 2;
        private const int ERR_THREAD_BAD_RETURN = 1;
        private const int ERR_THREAD_TIMEOUT = 2;
        private const string VersionFilename = "current.ver";
        /// <summary>
        /// Serves as the 100 percent value for bay progress, and in ProgramEdge also as a 100 ms
        /// pause after the erase read.
        /// </summary>
        private const int CURRENT_REV = 100;
        /// <summary>
        /// Per-line retry budget in ProgramEdge. It is restored after each accepted reply, so it
        /// limits consecutive unaccepted passes rather than the total for the whole file.
        /// </summary>
        private const int MAX_LINE_RETRIES = 16;
        private const int SINGLE_BAY_PID = 6;
        private const int FIVE_BAY_PID = 7;
        #endregion

        #region Platform Table
        /// <summary>
        /// One row of PlatformMap, pairing a platform type with its index and display name.
        /// GetPlatformIndexFromType scans rows until it reaches the row whose Type is
        /// PlatformTypeInvalid, so that sentinel must stay last. LoadSRecordsFromSource reads rows
        /// 0 to 3 by position, so row i must hold the type whose PlatformIndex value is i.
        /// </summary>
        private struct PLATFORM_MAP
        {
            public PLATFORM_MAP(PlatformType type, PlatformIndex index, string name)
            {
                this.Type = type;
                this.Index = index;
                this.Name = name;
            }

            public PlatformType     Type;
            public PlatformIndex    Index;
            public string           Name;
        }

        // 
        // PLATFORM_MAP_INFO
        // 
        static readonly PLATFORM_MAP[] PlatformMap = new PLATFORM_MAP[]   // Index = PlatformIndex(rev id)
        {
	        new PLATFORM_MAP(PlatformType.PlatformTypeEg4, PlatformIndex.PlatformIndexEg4, "eg-3/4"),
	        new PLATFORM_MAP(PlatformType.PlatformTypeEg5, PlatformIndex.PlatformIndexEg5, "eg-5(old)"),
            new PLATFORM_MAP(PlatformType.PlatformTypeEg5a,PlatformIndex.PlatformIndexEg5a,"eg-5(new)"),
            new PLATFORM_MAP(PlatformType.PlatformTypeEg45,PlatformIndex.PlatformIndexEg45,"eg-45"),
	        new PLATFORM_MAP(PlatformType.PlatformTypeInvalid, PlatformIndex.PlatformIndexInvalid, null)
        };
        #endregion

        #region Public members

        /// <summary>
        /// All user-visible output goes through this view: log lines, bay texts and progress.
        /// LoadSRecordsFromSource also asks it for firmware records.
        /// </summary>
        public EdgeUpdateController(IEdgeUpdaterView view)
        {
            _view = view;
        }

        public void InitCrawlContext(CRAWL_CONTEXT crawlContext)
        {
            // Both states start at CrawlStateStart, so ProcessCrawlProgress has nothing to replay
            // until the worker thread moves CurrentState on.
            crawlContext.CrawlCompleted = false;
            crawlContext.CrawlCancel    = false;
            crawlContext.CrawlStatus    = 0;
            crawlContext.CrawlStatusText = string.Empty;
            crawlContext.CurrentState   = CrawlRptState.CrawlStateStart;
            crawlContext.ReportedState  = CrawlRptState.CrawlStateStart;

            // All five slots are reset even for a single-bay dock, so Dock must hold at least
            // EDGEDOCK_MAX_BAYS entries. Revision characters set to zero make CheckFirmwareRev
            // treat a unit whose revision was never read as older than any valid server version.
            for (int i = 0; i < EDGEDOCK_MAX_BAYS; ++i)
            {
                crawlContext.Dock[i].IsPresent = DevicePresentState.EdgeUnknown;
                crawlContext.Dock[i].Revision.Release  = (char)0;
                crawlContext.Dock[i].Revision.MajRev   = (char)0;
                crawlContext.Dock[i].Revision.MinRev   = (char)0;
                crawlContext.Dock[i].Revision.Build    = (char)0;
                crawlContext.Dock[i].Progress          = 0;
                crawlContext.Dock[i].ModelType = PlatformType.PlatformTypeInvalid;
                crawlContext.Dock[i].EdgeSerialNum = string.Empty;
            }

            // Srecords and FirmwareRevisions cache firmware per platform type for
            // LoadSRecordsFromSource. Clearing them makes each crawl load the firmware again.
            crawlContext.Srecords.Clear();
            crawlContext.FirmwareRevisions.Clear();

            // CreateDeviceInfoList throws ApplicationException when the driver call fails, and
            // that exception leaves InitCrawlContext with the context already reset. With zero
            // devices, DockSerialNumber and DockType keep their earlier values.
            uint numDevs = CreateDeviceInfoList();
            if (numDevs > 0)
            {
                _edgeDockInfo = new EdgeDockInfo[numDevs];

                for (uint i = 0; i < numDevs; ++i)
                {
                    EdgeDockInfo info = new EdgeDockInfo();

                    // GetDeviceInfoDetail throws on any status other than FT_OK, so a failing
                    // device aborts the whole loop instead of being skipped.
                    if (GetDeviceInfoDetail(i, ref info) == FTD2XXInterop.Status.FT_OK)
                    {
                        // DockSerialNumber is overwritten for each device found, so with several
                        // FTD2XX devices attached, CrawlThread opens the last one listed.
                        crawlContext.DockSerialNumber = info.ChargerSN.ToString();

                        // The device is opened by serial number (open flag 1) only long enough to
                        // read the EEPROM IDs. The handle is closed again right after, so
                        // CrawlThread can open the dock itself.
                        FTD2XXInterop.Status status = (FTD2XXInterop.Status)FTD2XXInterop.FT_OpenEx(crawlContext.DockSerialNumber, 1u, ref _ftHandle);
                        // Both IDs start at 0. When FT_OpenEx fails, the pair 0/0 falls through to
                        // the unknown-device message, and DockType keeps its earlier value.
                        uint vid = 0;
                        uint pid = 0;
                        if (status == FTD2XXInterop.Status.FT_OK)
                        {
                            GetVidPid(out vid, out pid);
                            FTD2XXInterop.FT_Close(_ftHandle);
                            _ftHandle = IntPtr.Zero;
                        }

                        // Single-bay is product ID 6 and five-bay is product ID 7, under the same
                        // vendor ID. CrawlThread probes five bays only for EdgeDockFiveBay, and
                        // one bay for any other DockType.
                        if ((vid == QUEST_VID_ID) && (pid == EDGE_SINGLE_BAY_PID))
                        {
                            crawlContext.DockType = EDGE_DOCK_TYPE.EdgeDockSingleBay;
                        }
                        else
                            if ((vid == QUEST_VID_ID) && (pid == EDGE_FIVE_BAY_PID))
                            {
                                crawlContext.DockType = EDGE_DOCK_TYPE.EdgeDockFiveBay;
                            }
                            else
                            {
                                // IDs are printed as four hex digits; for example, a product ID of
                                // 7 appears as 0007.
                                _view.AddDumpString(string.Format(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString( "Unknown device found: '{0}': VID(0x{1}) PID(0x{2})"),
                                                  info.Description.ToString(), vid.ToString("X4"), pid.ToString("X4")));
                            }
                    }
                    // The entry is stored whatever the detection outcome, so _edgeDockInfo holds
                    // one record per device index.
                    _edgeDockInfo[i] = info;
                }
            }
        }//end InitCrawlContext

        /// <summary>
        /// Start thread to do the crawling
        /// </summary>
        public void StartCrawling(CRAWL_CONTEXT crawlContext)
        {
            // Start the thread up to do the actual crawling in a thread safe manner            
            ThreadPool.QueueUserWorkItem(new WaitCallback(CrawlThread), crawlContext);
        }//end StartCrawling


        /// <summary>
        /// In the case of a five bay dock, one thread is queing 50 reports a second.
        /// It is too much for the UI.
        /// 
        /// Lots of messages queued to the main app, but the message pump is
        /// so caught up with Application.DoEvents that updates of the UI seem
        /// backed up.
        /// 
        /// Only process till the reported state matches the current state.
        /// </summary>
        public void ProcessCrawlProgress(CRAWL_CONTEXT crawlContext)
        {
            // Programming stays in one reported state for a long time while Progress keeps rising.
            // So while the worker is in any bay's Program state, the bar is refreshed on every
            // call, even when there is no new state to replay.
            if (
                crawlContext.CurrentState == CrawlRptState.CrawlStateBay1Program ||
                crawlContext.CurrentState == CrawlRptState.CrawlStateBay2Program ||
                crawlContext.CurrentState == CrawlRptState.CrawlStateBay3Program ||
                crawlContext.CurrentState == CrawlRptState.CrawlStateBay4Program ||
                crawlContext.CurrentState == CrawlRptState.CrawlStateBay5Program
            )
            {
                // The bay comes from ReportedState, the next state still to be replayed, with
                // per-bay states spaced CrawlStateStepsPerBay apart. For example, ReportedState
                // equal to Bay1Program plus twice that spacing gives bayIdx 2. Indexes outside 0
                // to 4 are ignored.
                int bayIdx = ((int)crawlContext.ReportedState - (int)CrawlRptState.CrawlStateBay1Program) / (int)CrawlRptState.CrawlStateStepsPerBay;
                if (bayIdx >= 0 && bayIdx < (int)BayIdxId.BayIdx_BayLast &&
                    crawlContext.Dock[bayIdx].IsPresent == DevicePresentState.EdgeProgramming)
                {
                    _view.SetBayNoteText(bayIdx, GetEdgeStateString(crawlContext.Dock[bayIdx].IsPresent));
                    _view.SetBayProgress(bayIdx, crawlContext.Dock[bayIdx].Progress);
                }
            }//end if 

            // Each state between ReportedState and CurrentState is handled once, in enum order, so
            // the CrawlRptState values must be consecutive and ascending. Several states the
            // worker passed through between two calls are all caught up in a single call.
            while (crawlContext.ReportedState < crawlContext.CurrentState)
            {
                switch (crawlContext.ReportedState)
                {
                    case CrawlRptState.CrawlStateThreadStart:     
                        _view.AddDumpString("Crawl thread started");    
                        break;

                    case CrawlRptState.CrawlStateOpenDock:        
                        _view.AddDumpString("Opened EdgeDock");
                        break;

                    case CrawlRptState.CrawlStateError:
                        _view.AddDumpString(crawlContext.CrawlStatusText);
                        break;

                    case CrawlRptState.CrawlStateBay1Chk:
                    case CrawlRptState.CrawlStateBay2Chk:
                    case CrawlRptState.CrawlStateBay3Chk:
                    case CrawlRptState.CrawlStateBay4Chk:
                    case CrawlRptState.CrawlStateBay5Chk:
                    {
                        // The five Chk states are adjacent, so plain subtraction gives the bay.
                        // CrawlThread sets CurrentState to Bay1Chk + bayIndex + 1 after finishing
                        // a bay, so Bay1Chk is replayed as soon as bay 0's result has been stored.
                        int bayIdx = (int)crawlContext.ReportedState - (int)CrawlRptState.CrawlStateBay1Chk;
                        if (bayIdx >= 0 && bayIdx < (int)BayIdxId.BayIdx_BayLast)
                        {
                            string str = GetEdgeStateString(crawlContext.Dock[bayIdx].IsPresent);
                            _view.SetBayNoteText(bayIdx, str);

                            if (crawlContext.Dock[bayIdx].IsPresent == DevicePresentState.EdgeNeedsUpdating || 
                                crawlContext.Dock[bayIdx].IsPresent == DevicePresentState.EdgeUpToDate)
                            {
                                // The revision is shown as release, a dot, then the major, minor
                                // and build characters. Release 'R', MajRev '2', MinRev '1' and
                                // Build 'J' display as R.21J.
                                str = string.Format("{0}.{1}{2}{3}", 
                                    crawlContext.Dock[bayIdx].Revision.Release,
                                    crawlContext.Dock[bayIdx].Revision.MajRev,
                                    crawlContext.Dock[bayIdx].Revision.MinRev,
                                    crawlContext.Dock[bayIdx].Revision.Build);
                                _view.SetBayRevText(bayIdx, str);
                                _view.SetBaySNText(bayIdx, crawlContext.Dock[bayIdx].EdgeSerialNum);
                            }
                        }
                        break;
                    }

                    case CrawlRptState.CrawlStateBay1EnterMon:
                    case CrawlRptState.CrawlStateBay2EnterMon:
                    case CrawlRptState.CrawlStateBay3EnterMon:
                    case CrawlRptState.CrawlStateBay4EnterMon:
                    case CrawlRptState.CrawlStateBay5EnterMon:
                    {
                        // The whole-view refresh happens when bay 1's EnterMon state is replayed,
                        // not for the other bays.
                        if (crawlContext.ReportedState == CrawlRptState.CrawlStateBay1EnterMon)
                        {
                            _view.UpdateEdgeView();
                        }

                        // The EnterMon, Erase, Program and Jump states for bay n sit n times
                        // CrawlStateStepsPerBay after the bay-1 state, so integer division
                        // recovers n.
                        int bayIdx = ((int)crawlContext.ReportedState - (int)CrawlRptState.CrawlStateBay1EnterMon) / (int)CrawlRptState.CrawlStateStepsPerBay;
                        if (bayIdx >= 0 && bayIdx < (int)BayIdxId.BayIdx_BayLast)
                        {
                            string str = GetEdgeStateString(crawlContext.Dock[bayIdx].IsPresent);
                            _view.SetBayNoteText(bayIdx, str);

                            // EnterMon is set only from ProgramEdge, so a bay reaching it has its
                            // revision text cleared unless it is already EdgeUpToDate.
                            if (crawlContext.Dock[bayIdx].IsPresent != DevicePresentState.EdgeUpToDate)
                            {
                                _view.SetBayRevText(bayIdx, string.Empty);
                            }
                        }
                        break;
                    }

                    case CrawlRptState.CrawlStateBay1Erase:
                    case CrawlRptState.CrawlStateBay2Erase:
                    case CrawlRptState.CrawlStateBay3Erase:
                    case CrawlRptState.CrawlStateBay4Erase:
                    case CrawlRptState.CrawlStateBay5Erase:
                    {
                        int bayIdx = ((int)crawlContext.ReportedState - (int)CrawlRptState.CrawlStateBay1Erase) / (int)CrawlRptState.CrawlStateStepsPerBay;
                        if (bayIdx >= 0 && bayIdx < (int)BayIdxId.BayIdx_BayLast)
                        {
                            string str = GetEdgeStateString(crawlContext.Dock[bayIdx].IsPresent);
                            _view.SetBayNoteText(bayIdx, str);
                        }
                        break;
                    }
                    
                    case CrawlRptState.CrawlStateBay1Program:
                    case CrawlRptState.CrawlStateBay2Program:
                    case CrawlRptState.CrawlStateBay3Program:
                    case CrawlRptState.CrawlStateBay4Program:
                    case CrawlRptState.CrawlStateBay5Program:
                    {
                        int bayIdx = ((int)crawlContext.ReportedState - (int)CrawlRptState.CrawlStateBay1Program) / (int)CrawlRptState.CrawlStateStepsPerBay;
                        if (bayIdx >= 0 && bayIdx < (int)BayIdxId.BayIdx_BayLast)
                        {
                            // Outside programming, only a comm error replaces the note; any other
                            // state leaves the earlier note in place.
                            if (crawlContext.Dock[bayIdx].IsPresent == DevicePresentState.EdgeProgramming)
                            {
                                string str = GetEdgeStateString(crawlContext.Dock[bayIdx].IsPresent);
                                _view.SetBayNoteText(bayIdx, str);
                                _view.SetBayProgress(bayIdx, crawlContext.Dock[bayIdx].Progress);
                            }
                            else
                            {
                                if (crawlContext.Dock[bayIdx].IsPresent == DevicePresentState.EdgeCommError)
                                {
                                    string str = GetEdgeStateString(crawlContext.Dock[bayIdx].IsPresent);
                                    _view.SetBayNoteText(bayIdx, str);
                                }
                            }
                        }
                        break;
                    }
                    
                    case CrawlRptState.CrawlStateBay1Jump:
                    case CrawlRptState.CrawlStateBay2Jump:
                    case CrawlRptState.CrawlStateBay3Jump:
                    case CrawlRptState.CrawlStateBay4Jump:
                    case CrawlRptState.CrawlStateBay5Jump:
                    {
                        int bayIdx = ((int)crawlContext.ReportedState - (int)CrawlRptState.CrawlStateBay1Jump) / (int)CrawlRptState.CrawlStateStepsPerBay;
                        if (bayIdx >= 0 && bayIdx < (int)BayIdxId.BayIdx_BayLast)
                        {
                            // A finished bay shows a full bar (CURRENT_REV, 100), and any other
                            // outcome shows an empty one.
                            int progress = (crawlContext.Dock[bayIdx].IsPresent == DevicePresentState.EdgeUpToDate) ? CURRENT_REV : 0;
                            _view.SetBayProgress(bayIdx, progress);
                            string str = GetEdgeStateString(crawlContext.Dock[bayIdx].IsPresent);
                            _view.SetBayNoteText(bayIdx, str);
                        }
                        break;
                    }
                }//end switch
                // Advancing ReportedState marks the state as replayed. The loop stops once
                // ReportedState equals CurrentState, so CurrentState itself is handled on a later
                // call.
                ++crawlContext.ReportedState;

                // Completion is reported only after ReportedState has advanced to CrawlStateCount,
                // which requires CurrentState to be at least CrawlStateCount.
                if (crawlContext.ReportedState >= CrawlRptState.CrawlStateCount)
                {
                    _view.ProcessCompletedCrawling();
                    _view.AddDumpString("Crawl completed.");
                }//end if (crawlContext.ReportedState >= CrawlRptState.CrawlStateCount)

            }//end while

        }//end ProcessCrawlProgress() 

        /// <summary>
        /// Will return a text description of the passed device status.
        /// </summary>        
        public string GetEdgeStateString(DevicePresentState presentState)
        {
            string str;
            // Maps each DevicePresentState to the short note shown for a bay.
            switch (presentState)
            {
                case DevicePresentState.EdgeNotPresent:     str = "Not Present"; break;
                case DevicePresentState.EdgeNeedsUpdating:  str = "Waiting";     break;
                case DevicePresentState.EdgeUpToDate:       str = "Done";        break;
                case DevicePresentState.EdgeCommError:      str = "CommErr";     break;
                case DevicePresentState.EdgeChargerError:   str = "Failed";      break;
                case DevicePresentState.EdgeEnteringMonitor:str = "Initializing";break;
                case DevicePresentState.EdgeErasing:        str = "Erasing";     break;
                case DevicePresentState.EdgeProgramming:    str = "Programming"; break;
                case DevicePresentState.EdgeBooting:        str = "Booting";     break;
                case DevicePresentState.EdgeRemoved:        str = "Removed";     break;
                // EdgeUnknown and any unlisted value share the "???" text.
                default:
                case DevicePresentState.EdgeUnknown:        str = "???";         break;
    	    }

            return str;
        }

        /// <summary>
        /// For a model without a known prefix, GetFirmwareFilenamePrefix throws
        /// ApplicationException, so the call ends with that exception rather than returning false.
        /// The prefix match is case-sensitive.
        /// </summary>
        public bool CheckForFirmwareFileModelMatch(string filename, EdgeModelTypes model)
        {
            string prefix = GetFirmwareFilenamePrefix(model);

            return ((prefix.Length > 0) && (filename.StartsWith(prefix)));
        }
        
        
        public string GetFirmwareFilenamePrefix(EdgeModelTypes model)
        {
            string strPrefix = string.Empty;
    	    // The trailing underscore keeps the prefixes apart: a file named eg5a_x.srec does not
    	    // start with "eg5_", so Eg5 and Eg5a files are not confused.
    	    switch (model)
    	    {
    	    case EdgeModelTypes.Eg3:    strPrefix = "eg3_";  break;
            case EdgeModelTypes.Eg4:    strPrefix = "eg4_";  break;
            case EdgeModelTypes.Eg5:    strPrefix = "eg5_";  break;
            case EdgeModelTypes.Eg5a:   strPrefix = "eg5a_"; break;
    	    }

            // Any model outside these four cases throws here instead of returning an empty prefix.
            if (strPrefix == string.Empty)
            {
                string msg = string.Format( "Firmware filename prefix not found for model {0}.", model.ToString());
                throw new System.ApplicationException(msg);
            }

            return strPrefix;
        }


        /// <summary>
	    /// Download the S-RECORD firmware file from the server
	    /// The model determines the file downloaded
	    /// </summary>
	    /// <param name="firmwareVersion">the version of the file downloaded</param>
        /// <param name="model">the file to download</param>
        public string GetSRecordFileFromServer(out string firmwareVersion, EdgeModelTypes model)
        {
            firmwareVersion = string.Empty;           
            string urlPrefix = string.Empty;
	        string contentFileName = string.Empty;
            string firmwareFileName = string.Empty;
            // The same temp file is used on every call, and it is deleted before each download is
            // attempted.
            string filePath = Path.Combine( Path.GetTempPath(), "EdgeFirmware.srec");

            System.Net.WebClient client = null;
	        try
	        {   
		        // The setting names the content file, and everything up to and including the last
		        // '/' is the base used for both the content file and the firmware file. For
		        // example, a value ending in /fw/list.txt splits into the base through /fw/ and
		        // the name list.txt.
		        string fullUrl = MIREVEX.Config.Properties.Settings.Default.EdgeProductUpdateURL;
                int pos = fullUrl.LastIndexOf("/");
                if ( pos > 0 )
                {
                    ++pos;
                    urlPrefix = fullUrl.Substring( 0, pos).Trim();
                    contentFileName = fullUrl.Substring( pos).Trim();
                }
                
                // No slash, a slash only at position 0, or a trailing slash leaves one part empty.
                // The exception thrown here is caught below, and the method then returns an empty
                // path.
                if (urlPrefix.Length == 0 || contentFileName.Length == 0)
                {
                    throw new ApplicationException( "Invalid app.config productUpdateURL.");
                }

                _view.AddDumpString(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Downloading firmware file from server.  Please wait..."));

                File.Delete( filePath );		// delete the local file

                client = new System.Net.WebClient();

                List<string> lines = new List<string>();
                // The whole content file is read as ASCII lines before any parsing, so its stream
                // is closed before the firmware download starts.
                using ( Stream s = client.OpenRead( urlPrefix + contentFileName))    // Read in the data from the server's content file (table of files).
                {
                    using (StreamReader sReader = new StreamReader(s, System.Text.Encoding.ASCII))
                    {
                        for (string line = sReader.ReadLine(); line != null; line = sReader.ReadLine())
                        {
                            lines.Add(line);
                        }
                    }
                }

                string filenamePrefix = GetFirmwareFilenamePrefix(model);    

                // Each line holds a name, whitespace, then a version. The name ends at the first
                // space, or at the first tab if there is no space, and lines with neither are
                // skipped. The first name starting with the model's prefix wins, and its version
                // is upper-cased: "eg4_main.srec r.21j" gives version R.21J.
                foreach (String s in lines)
                {
                    string line = s.Trim();
                    pos = line.IndexOf( " ");
                    if ( pos < 1 )           // Keep looking until we find something of interest (at least one character and a space)
                    {
                        pos = line.IndexOf( "\t");
                        if ( pos < 1 )       // Keep looking until we find something of interest (at least one character and a space)
                        {
                            continue;
                        }
                    }

                    firmwareFileName = line.Substring(0, pos).Trim();			// get the S-RECORD file name
                    if (firmwareFileName.StartsWith(filenamePrefix))
                    {
                        firmwareVersion = line.Substring(pos + 1).Trim().ToUpper();
                        break;
                    }
                }

                // When no line matches, firmwareVersion stays empty while firmwareFileName holds
                // the last name examined, so this check rejects the result. A name needs at least
                // 5 characters and a version at least 3.
                if ( firmwareFileName.Length < 5 || firmwareVersion.Length < 3 )        // sanity check
	            {
		            throw new ApplicationException( "Content file corrupt.");
	            }

	            // The firmware file is fetched from the same base as the content file and written
	            // to the temp path.
	            client.DownloadFile( urlPrefix + firmwareFileName, filePath);		        // GET the file from the server

                _view.AddDumpString(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Firmware file downloaded."));
	        }
	        catch (Exception e)
	        {
                // Every failure is logged and turned into an empty return value, so the method
                // reports failure through an empty string rather than an exception. This includes
                // a bad setting, a network error and an unknown model from
                // GetFirmwareFilenamePrefix.
                _view.AddDumpString(MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Download Failed") + "  " + e.Message);
		        filePath = string.Empty;
	        }
            finally
            {
                // The WebClient is disposed on both the success and the failure path.
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }

	        return filePath;
        }//end GetSRecordFileFromServer()


        #endregion

        #region Private Members
        
        /// <summary>
        /// The catch turns any exception from the interop call, such as a missing driver library,
        /// into FT_OTHER_ERROR. The caller therefore sees the same ApplicationException for every
        /// failure.
        /// </summary>
        private static uint CreateDeviceInfoList()
        {
            uint count = 0;
            FTD2XXInterop.Status status = FTD2XXInterop.Status.FT_OTHER_ERROR;

            try
            {
                status = (FTD2XXInterop.Status)FTD2XXInterop.FT_CreateDeviceInfoList(out count);
            }
            catch
            {
                status = FTD2XXInterop.Status.FT_OTHER_ERROR;
            }

            if (status != FTD2XXInterop.Status.FT_OK)
            {
                throw new ApplicationException("Unable to create charger device info list.");
            }

            return count;
        }

        /// <summary>
        /// Fills Flags, Type, ID and LocalId through out parameters, and passes ChargerSN and
        /// Description for the driver to fill; InitCrawlContext reads them with ToString(). Any
        /// non-OK status throws, so whenever the method returns, the status it returns is FT_OK.
        /// </summary>
        private FTD2XXInterop.Status GetDeviceInfoDetail(uint deviceIndex, ref EdgeDockInfo dockInfo)
        {
            FTD2XXInterop.Status status = FTD2XXInterop.Status.FT_OTHER_ERROR;

            IntPtr ptr = IntPtr.Zero;
            status = (FTD2XXInterop.Status)FTD2XXInterop.FT_GetDeviceInfoDetail(deviceIndex, out dockInfo.Flags, out dockInfo.Type,
                                                                                out dockInfo.ID, out dockInfo.LocalId, 
                                                                                dockInfo.ChargerSN, dockInfo.Description, ptr);
            if (status != FTD2XXInterop.Status.FT_OK)
            {
                throw new ApplicationException(string.Format("Failed to get device info for device {0}.", deviceIndex));
            }

            return status;
        }

        /// <summary>
        /// Reads EEPROM words 1 and 2 into vid and pid on the already open _ftHandle, returning the
        /// first failing status. Both outputs are set to 0 before the reads.
        /// </summary>
        private FTD2XXInterop.Status GetVidPid(out uint vid, out uint pid)
        {
            vid = 0;
            pid = 0;
            FTD2XXInterop.Status status = FTD2XXInterop.Status.FT_OTHER_ERROR;

            status = (FTD2XXInterop.Status)FTD2XXInterop.FT_ReadEE(_ftHandle, 1u, out vid);
            if (status != FTD2XXInterop.Status.FT_OK)
            {
                return status;
            }

            status = (FTD2XXInterop.Status)FTD2XXInterop.FT_ReadEE(_ftHandle, 2u, out pid);
            if (status != FTD2XXInterop.Status.FT_OK)
            {
                return status;
            }

            return status;
        }

        /// <summary>
        /// Thread procedure; the crawl context is passed as object state
        /// </summary>
        private void CrawlThread(Object state)
        {
            // Runs on the thread-pool thread queued by StartCrawling. Its only link to the caller
            // is the shared crawlContext, whose CurrentState, Dock entries, status text and
            // CrawlCompleted flag it writes.
            uint status = 0;
            CRAWL_CONTEXT crawlContext = (CRAWL_CONTEXT)state;

            // Reopens the dock chosen by InitCrawlContext. If that fails, the error text gives the
            // serial number, the status and its FtErrorLookup name before CrawlStateError is
            // published.
            FTD2XXInterop.Status ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_OpenEx(crawlContext.DockSerialNumber, 1u, ref _ftHandle);

            if (ftStatus == FTD2XXInterop.Status.FT_OK)
            {
                uint vid = 0;
                uint pid = 0;
                GetVidPid(out vid, out pid);

                // The view is told the crawl has started before any bay is probed.
                _view.ProcessStartedCrawling();

                crawlContext.CurrentState = CrawlRptState.CrawlStateOpenDock;

                // A five-bay dock probes bays 0 to 4; any other DockType, including an
                // unrecognised dock, probes bay 0 only.
                int bayCount = (crawlContext.DockType == EDGE_DOCK_TYPE.EdgeDockFiveBay) ? EDGEDOCK_MAX_BAYS : 1;

                for (int bayIndex = 0; bayIndex < bayCount; ++bayIndex)
                {
                    // The mask byte is a base value plus bayIndex, so each bay gets its own
                    // setting. This first base is used to read the bay's presence, and a second
                    // base is applied before the serial dialogue with the unit.
                    ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_SetBitMode(_ftHandle, (byte)(248 + bayIndex), MODEM_STATUS_DSR_FLAG);

                    Thread.Sleep(50);     //50 millisecond wait - otherwise FT_GetModemStatus hangs

                    // A set DSR bit in the modem status counts as a unit in the bay. A clear bit
                    // gives EdgeNotPresent, and a failed status query gives EdgeChargerError.
                    ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_GetModemStatus(_ftHandle, ref status);
                    if (ftStatus == FTD2XXInterop.Status.FT_OK)
                    {
                        if (((uint)status & MODEM_STATUS_DSR_FLAG) == MODEM_STATUS_DSR_FLAG)
                        {
                            ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_SetBitMode(_ftHandle, (byte)(240 + bayIndex), MODEM_STATUS_DSR_FLAG);

                            Thread.Sleep(50);     //50 millisecond wait

                            // A monitor probe is tried first with the Eg5a model and then with
                            // Eg4, since the model chooses the prompt character IsMonitor sends. A
                            // unit answering either probe is marked for updating without its
                            // revision being read, so its zeroed revision compares as older than
                            // any valid server version.
                            if (IsMonitor(_ftHandle, crawlContext, bayIndex, PlatformType.PlatformTypeEg5a) == FTD2XXInterop.Status.FT_OK)
                            {
                                crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeNeedsUpdating;
                            }
                            else
                            {                        
                                if (IsMonitor(_ftHandle, crawlContext, bayIndex, PlatformType.PlatformTypeEg4) == FTD2XXInterop.Status.FT_OK)
                                {
                                    crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeNeedsUpdating;
                                }
                                else
                        	    {
                                    // When neither monitor probe answers, the unit is asked for
                                    // its platform, revision and serial number. Each failing probe
                                    // sets EdgeCommError on the bay itself, so a unit whose
                                    // revision reads but whose serial read fails ends as
                                    // EdgeCommError and is not programmed.
                                    if (GetEdgeType(_ftHandle, crawlContext, bayIndex) == FTD2XXInterop.Status.FT_OK)
                                    {
                                        if (CaptureFirmwareRev(_ftHandle, crawlContext, bayIndex))
                                        {
                                            crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeNeedsUpdating;
                                        }
            
                                        GetSerialNumber(_ftHandle, crawlContext, bayIndex);
                                    }
                                    else
                                    {
                                        crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeCommError;
                                    }
                                }
                            }
                        }
                        else
                        {                
                            crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeNotPresent;
                        }
                    }
                    else
                    {                
                        crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeChargerError;    
                    }

                    // Publishing the next Chk value after each bay lets ProcessCrawlProgress show
                    // that bay's result while later bays are still being probed. For example,
                    // after bay 0 CurrentState becomes Bay1Chk plus 1.
                    crawlContext.CurrentState = (CrawlRptState)((int)CrawlRptState.CrawlStateBay1Chk + bayIndex + 1);
                }

                // The second pass over the same bays touches only those the first pass marked
                // EdgeNeedsUpdating.
                for (int bayIndex = 0; bayIndex < bayCount; ++bayIndex)
                {
                    if (crawlContext.Dock[bayIndex].IsPresent == DevicePresentState.EdgeNeedsUpdating)
                    {
                        // This must run before the platform lookup, because it can turn an
                        // unrecognised model type into Eg4 for units whose revision is older than
                        // 2.1J.
                        UpdateModelTypeIfOlderUnit(crawlContext, bayIndex);

                        PlatformIndex platform = GetPlatformIndexFromType(crawlContext.Dock[bayIndex].ModelType);
                        // A model type missing from PlatformMap cannot be matched to firmware.
                        // CrawlStateError is published and the bay is skipped, keeping its
                        // EdgeNeedsUpdating state.
                        if (platform == PlatformIndex.PlatformIndexInvalid)
                        {
                            crawlContext.CurrentState = CrawlRptState.CrawlStateError;
                            continue;
                        }

                    	string firmwareVersion = string.Empty;
                        // Records are cached per platform type, so a five-bay dock holding several
                        // units of one platform loads that firmware once. An empty or unparseable
                        // version makes CheckFirmwareRev return false, so the bay is marked up to
                        // date without being programmed.
                        string[] srecords = LoadSRecordsFromSource(crawlContext, (int)platform, ref firmwareVersion);
                        if (CheckFirmwareRev(crawlContext, bayIndex, firmwareVersion) == false)
                        {
                            crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeUpToDate;
                            continue;
                        }

                        // Presence is read again right before programming, with the same two-step
                        // bit-mode sequence as the first pass. A clear DSR bit now gives
                        // EdgeRemoved instead of EdgeNotPresent.
                        ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_SetBitMode(_ftHandle, (byte)(248 + bayIndex), MODEM_STATUS_DSR_FLAG);

                        Thread.Sleep(50);     //50 millisecond wait - otherwise FT_GetModemStatus hangs

                        ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_GetModemStatus(_ftHandle, ref status);
                        if (ftStatus == FTD2XXInterop.Status.FT_OK)
                        {
                            if (((uint)status & MODEM_STATUS_DSR_FLAG) == MODEM_STATUS_DSR_FLAG)
                            {
                                ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_SetBitMode(_ftHandle, (byte)(240 + bayIndex), MODEM_STATUS_DSR_FLAG);
                                if (ftStatus == FTD2XXInterop.Status.FT_OK)
                                {
                                    Thread.Sleep(50);     //50 millisecond wait

                                    // ProgramEdge sets the bay's final state and the bay-specific
                                    // CurrentState values itself; the status it returns is not
                                    // examined here.
                                    ftStatus = ProgramEdge(_ftHandle, crawlContext, bayIndex, srecords);
                                }
                                else
                                {
                                    crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeChargerError;
                                }
                            }
                            else
                            {
                                crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeRemoved;
                            }
                        }
                        else
                        {
                            crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeChargerError;
                        }
                    }
                }

                // The handle is closed after all bays, and the field is zeroed so that a later
                // open starts from a closed handle.
                FTD2XXInterop.FT_Close(_ftHandle);
                _ftHandle = IntPtr.Zero;

                // CrawlStateDone is published only on the path where the dock opened;
                // CrawlCompleted below is set on both paths.
                crawlContext.CurrentState = CrawlRptState.CrawlStateDone;
            }
            else
            {                
                crawlContext.CrawlStatusText = string.Format("Error opening {0}, status={1} - {2}", crawlContext.DockSerialNumber, ftStatus, FtErrorLookup(ftStatus));
                crawlContext.CurrentState = CrawlRptState.CrawlStateError;
            }

            // This flag is set last on both paths.
            crawlContext.CrawlCompleted = true;

        }//end CrawlThread()

        /// <summary>
        /// Sends "rev\r" and waits for exactly 11 bytes, with at most 5 tries 250 ms apart. Bytes
        /// at positions 4, 6, 7 and 8 become Release, MajRev, MinRev and Build; position 5 is
        /// skipped. If FTDI_Setup fails, or all tries fail, the bay becomes EdgeCommError and false
        /// is returned.
        /// </summary>
        private bool CaptureFirmwareRev(IntPtr ftHandle, CRAWL_CONTEXT crawlContext, int bayIndex)
        {
            FTD2XXInterop.Status ftStatus = FTD2XXInterop.Status.FT_OK;

            // we need a longer read timeout then the default 20 millisec for write delay
            uint readTimeout = 1000;
            uint writeTimeout = 1000;

            byte[] buffer = new byte[256];
            uint numBytesTransferred;

            int retry = 0;
            ftStatus = FTDI_Setup(ftHandle, readTimeout, writeTimeout);

            while (ftStatus == FTD2XXInterop.Status.FT_OK && retry < 5)
            {
                Thread.Sleep(250);		// delay after mode change;
                Array.Clear(buffer, 0, 256);

                ftStatus = SendBytes("rev\r", 4);
                if (ftStatus == FTD2XXInterop.Status.FT_OK)
                {
                    // Asking for 11 makes GetBytes wait until 11 bytes are queued or about one
                    // second has passed, and it never reads more than 11. A longer reply leaves
                    // extra bytes queued, and any count other than 11 costs one try.
                    numBytesTransferred = 11;			// insure only one answer to the rev request
                    GetBytes(buffer, ref numBytesTransferred, READ_COMMAND_TIMEOUT);
                    if (numBytesTransferred == 11)
                    {
                        char revRelease = (char)buffer[4];
                        char revMajRev = (char)buffer[6];
                        char revMinRev = (char)buffer[7];
                        char revBuild = (char)buffer[8];

                        // Get firmware version

                        crawlContext.Dock[bayIndex].Revision.Release = revRelease;

                        crawlContext.Dock[bayIndex].Revision.MajRev = revMajRev;

                        crawlContext.Dock[bayIndex].Revision.MinRev = revMinRev;

                        crawlContext.Dock[bayIndex].Revision.Build = revBuild;

                        return true;
                    }
                }
                ++retry;
            }
            crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeCommError;
            return false;
        }//end CaptureFirmwareRev()


     
        /// <summary>
        /// Applies only when the model type is not in PlatformMap, for example after an unparseable
        /// "pb" reply. Because &amp;&amp; binds tighter than ||, the test means: major below 2, or
        /// 2 with minor below 1, or 2.1 with build below J. Characters compare by code, so 1.9Z and
        /// 2.0A become Eg4, while 2.1J and 2.1a do not.
        /// </summary>
        private void UpdateModelTypeIfOlderUnit(CRAWL_CONTEXT crawlContext, int bayIndex)
        {
            FW_REVISION rev = crawlContext.Dock[bayIndex].Revision;
            char majRev = rev.MajRev;
            char minRev = rev.MinRev;
            char build = rev.Build;
	
	        // the monitor says it is EG5 and thus the loop grabs the wrong eepROM block
	        // there are units that are eg4 hw with cc firmware that have never been updated off eg4 fw
	        // but self describe as eg5
	        if (GetPlatformIndexFromType(crawlContext.Dock[bayIndex].ModelType) == PlatformIndex.PlatformIndexInvalid)
	        {
		        if (majRev < '2' || (majRev == '2' && minRev < '1' || majRev == '2' && minRev == '1' && build < 'J'))
		        {
			        crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg4;
		        }
	        }
        }//end UpdateModelTypeIfOlderUnit()


        /// <summary>
        /// Returns true when the bay should be reprogrammed. The version string is a release
        /// letter, an optional dot, then a major digit, a minor digit and a build letter. "R.21J"
        /// and "R21J" both give R, 2, 1, J, while "R2.1J" puts the dot in the minor position, fails
        /// the digit check and returns false.
        /// </summary>
        private bool CheckFirmwareRev(CRAWL_CONTEXT crawlContext, int bayIndex, string firmwareVersion)
        {
            char releaseFwLevel = '\0';
            char majFwLevel     = '\0';
            char minFwLevel     = '\0';
            char buildFwLevel   = '\0';

            // A version shorter than these positions throws IndexOutOfRangeException here. The
            // levels not yet read stay '\0', which fails the checks below and returns false, so an
            // empty version does not lead to programming.
            try
            {
                releaseFwLevel = firmwareVersion[0];
                int offset = (firmwareVersion[1] == '.') ? 2 : 1;
                majFwLevel = firmwareVersion[0 + offset];
                minFwLevel = firmwareVersion[1 + offset];
                buildFwLevel = firmwareVersion[2 + offset];
            }
            catch
            {
                // Do nothing
            }

            // Decisions about what to download are a result of comparing the firmwareVersion (firmwareVersion)
            // with the unit's revision (crawlContext.Dock[bayIndex].Revision)
            if (releaseFwLevel == 'R' || releaseFwLevel == 'B')
            {
                if (majFwLevel >= '0' && majFwLevel <= '9' && minFwLevel >= '0' && minFwLevel <= '9')
                {
                    if ((buildFwLevel >= 'a' && buildFwLevel <= 'z') || (buildFwLevel >= 'A' && buildFwLevel <= 'Z'))
                    {
                        //  v2.1J wins over v1.0L
                        if (crawlContext.Dock[bayIndex].Revision.Release < releaseFwLevel ||
                            crawlContext.Dock[bayIndex].Revision.MajRev < majFwLevel ||
                            (crawlContext.Dock[bayIndex].Revision.MajRev == majFwLevel && crawlContext.Dock[bayIndex].Revision.MinRev < minFwLevel) ||
                            (crawlContext.Dock[bayIndex].Revision.MajRev == majFwLevel && crawlContext.Dock[bayIndex].Revision.MinRev == minFwLevel
                            && crawlContext.Dock[bayIndex].Revision.Build < buildFwLevel))
                        {
                            // The unit counts as older if its release letter is lower, its major
                            // digit is lower, or the majors match and the minor, then the build,
                            // is lower. A unit at 1.0L against server R.21J returns true through
                            // the major comparison. A unit whose revision was never read (all
                            // '\0') returns true through the release comparison.
                            return true;
                        }
                        return false;
                    }
                }
            }

            // A release letter C from the server is logged with its parsed levels and returns
            // false; so does any release letter other than R or B.
            if (releaseFwLevel == 'C')
            {
                string str = string.Format("{0}.{1}{2}{3}", releaseFwLevel, majFwLevel, minFwLevel, buildFwLevel);
                _view.AddDumpString("Unit found with invalid firmware revision: " + str);
                return false;
            }

            return false;
        }//end CheckFirmwareRev()


        /// <summary>
        /// Check to see if the charger unit has the monitor firmware loaded into it.
        /// This function looks for the network address and sends it the monitor boot sequence.
        /// There are two monitor types - binary and strings.  The two commands are:  =mon\r and -mon\r
        /// </summary>
        private FTD2XXInterop.Status IsMonitor(IntPtr ftHandle, CRAWL_CONTEXT crawlContext, int bayIndex, PlatformType modelType)
        {
            // Up to 5 tries, 250 ms apart, after FTDI_Setup. Each try sends a prompt character
            // plus CR and reads up to 64 bytes; if nothing comes back, it sends ".\r" and reads
            // again. The reply is then matched against known prompts, and a match returns FT_OK.
            // GetMonitorType sets ModelType on the MON> path, while the "S>" path leaves it
            // unchanged.
            FTD2XXInterop.Status ftStatus = FTD2XXInterop.Status.FT_OK;
            byte[] buffer = new byte[256];
            uint numBytesRead = 0;
            int retry = 0;
            string str;

            // we need a longer read timeout then the default 20 millisec for write delay
            uint readTimeout = 1000;
            uint writeTimeout = 1000;

            ftStatus = FTDI_Setup(ftHandle, readTimeout, writeTimeout);

            while (ftStatus == FTD2XXInterop.Status.FT_OK && retry < 5)
            {
                Thread.Sleep(250);		// delay after mode change;

                Array.Clear(buffer, 0, 256);        // clear the memory first

                // Model types at or above Eg4 get "=\r", and others get "-\r". ProgramEdge uses
                // the same choice of '=' or '-' when it enters the monitor.
                ftStatus = SendBytes(modelType >= PlatformType.PlatformTypeEg4 ? "=\r" : "-\r", 2);      // send the <cr> as a newline, and the "-" as a prompt

                if (ftStatus == FTD2XXInterop.Status.FT_OK)
                {
                    numBytesRead = 64;
                    GetBytes(buffer, ref numBytesRead, READ_COMMAND_TIMEOUT);
                    if (numBytesRead == 0)
                    {
                        ftStatus = SendBytes(".\r", 2);		// prompt for a reply from the monitor
                        if (ftStatus == FTD2XXInterop.Status.FT_OK)
                        {
                            numBytesRead = 64;
                            GetBytes(buffer, ref numBytesRead, READ_COMMAND_TIMEOUT);
                        }
                    }

                    // Only the bytes actually read are decoded, so the rest of the cleared buffer
                    // does not affect the matching.
                    str = System.Text.Encoding.ASCII.GetString(buffer, 0, (int)numBytesRead);

                    // The '*' check comes first, so a reply containing both '*' and a prompt
                    // counts as a failure. It ends the probe at once, without the GetMonitorType2
                    // fallback and without marking the bay EdgeCommError.
                    if (str.IndexOf("*") > -1)			// Indicates that the charger firmware could not load from external storage
                    {
                        return FTD2XXInterop.Status.FT_OTHER_ERROR;
                    }

                    // "MON>" counts only when the follow-up "b" query in GetMonitorType confirms
                    // it; otherwise matching continues with the other prompts in this reply.
                    if (str.IndexOf("MON>") > -1 && GetMonitorType(ftHandle, crawlContext, bayIndex) == FTD2XXInterop.Status.FT_OK)
                    {
                        return FTD2XXInterop.Status.FT_OK;
                    }

                    // The longer prompts R7B> and R5B> are tested before the bare "B>" below. "B>"
                    // also occurs inside them, so testing it first would classify these units as
                    // Eg4.
                    if (str.IndexOf("R7B>") > -1) // R7B
                    {
                        crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg5a;
                        return FTD2XXInterop.Status.FT_OK;
                    }

                    if (str.IndexOf("R5B>") > -1) // R5B
                    {
                        crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg5a;
                        return FTD2XXInterop.Status.FT_OK;
                    }
                    
                    if (str.IndexOf("R3>") > -1)
                    {
                        crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg4;
                        return FTD2XXInterop.Status.FT_OK;
                    }

                    if (str.IndexOf("RD>") > -1)
                    {
                        crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg4;
                        return FTD2XXInterop.Status.FT_OK;
                    }

                    // "S>" matches without changing ModelType, and the '.' sent without CR is not
                    // followed by a read.
                    if (str.IndexOf("S>") > -1)
                    {
                        ftStatus = SendBytes(".", 1);	// throw away the char sent to the monitor
                        return FTD2XXInterop.Status.FT_OK;
                    }

                    if (str.IndexOf("B>") > -1)
                    {
                        crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg4;
                        return FTD2XXInterop.Status.FT_OK;
                    }

                    // "BADD" ends the probe with an error at once. A reply matching none of these
                    // patterns costs one try.
                    if (str.IndexOf("BADD") > -1)
                    {
                        return FTD2XXInterop.Status.FT_OTHER_ERROR;
                    }
                }

                ++retry;
            }//end while(ftStatus == FTD2XXInterop.Status.FT_OK && retry < 5)


            // After the tries, one ".\r" probe through GetMonitorType2, with looser patterns, gets
            // a last chance. If that fails, the bay is marked EdgeCommError and the result is not
            // FT_OK, even when every send succeeded.
            if (GetMonitorType2(ftHandle, crawlContext, bayIndex) == FTD2XXInterop.Status.FT_OK)
            {
                return FTD2XXInterop.Status.FT_OK;
            }

            crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeCommError;

            return ftStatus != FTD2XXInterop.Status.FT_OK ? ftStatus : FTD2XXInterop.Status.FT_OTHER_ERROR;
        }//end IsMonitor()


        /// <summary>
        /// Sends a single "b" without CR and reads up to 256 bytes. A reply counts only if it
        /// contains "ok", two CR LF pairs and then a MON&gt;, R3&gt; or RD&gt; prompt. MON&gt; sets
        /// Eg5a, and the other two set Eg4.
        /// </summary>
        private FTD2XXInterop.Status GetMonitorType(IntPtr ftHandle, CRAWL_CONTEXT crawlContext, int bayIndex)
        {
            byte[] buffer = new byte[256];

            Array.Clear(buffer, 0, 256);	// clear the memory first

            FTD2XXInterop.Status ftStatus = SendBytes("b", 1);		// send the b query  (Eg5+ only)

            if (ftStatus == FTD2XXInterop.Status.FT_OK)
            {
                // Unless 256 bytes arrive, GetBytes waits its whole timeout of about one second
                // before reading what is queued.
                uint numBytesRead = 256;
                GetBytes(buffer, ref numBytesRead, READ_COMMAND_TIMEOUT);

                string str = System.Text.Encoding.ASCII.GetString(buffer, 0, (int)numBytesRead);

                if (str.IndexOf("ok\r\n\r\nMON>") > -1)		// The BBB boot loader always responds with "ok" followed by the prompt
                {
                    crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg5a;
                    return FTD2XXInterop.Status.FT_OK;
                }

                if (str.IndexOf("ok\r\n\r\nR3>") > -1)
                {
                    crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg4;
                    return FTD2XXInterop.Status.FT_OK;
                }

                if (str.IndexOf("ok\r\n\r\nRD>") > -1)
                {
                    crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg4;
                    return FTD2XXInterop.Status.FT_OK;
                }
            }

            return FTD2XXInterop.Status.FT_OTHER_ERROR;
        }//end GetMonitorType()


        /// <summary>
        /// The fallback IsMonitor uses after its tries. ".\r" is sent and the reply is searched for
        /// R7 or R5 (Eg5a), then for R3&gt;, RD&gt; or B&gt; (Eg4). R7 and R5 match without a
        /// '&gt;', so any reply containing either pair of characters classifies the unit as Eg5a.
        /// </summary>
        private FTD2XXInterop.Status GetMonitorType2(IntPtr ftHandle, CRAWL_CONTEXT crawlContext, int bayIndex)
        {
            byte[] buffer = new byte[256];

            Array.Clear(buffer, 0, 256);	// clear the memory first

            FTD2XXInterop.Status ftStatus = SendBytes(".\r", 2);		// send the .<CR> - eg4,eg45

            if (ftStatus == FTD2XXInterop.Status.FT_OK)
            {
                uint numBytesRead = 256;
                GetBytes(buffer, ref numBytesRead, READ_COMMAND_TIMEOUT);
                string str = System.Text.Encoding.ASCII.GetString(buffer, 0, (int)numBytesRead);

                if (str.IndexOf("R7") > -1)
                {
                    crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg5a;
                    return FTD2XXInterop.Status.FT_OK;
                }

                if (str.IndexOf("R5") > -1)
                {
                    crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg5a;
                    return FTD2XXInterop.Status.FT_OK;
                }

                if (str.IndexOf("R3>") > -1)
                {
                    crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg4;
                    return FTD2XXInterop.Status.FT_OK;
                }

                if (str.IndexOf("RD>") > -1)
                {
                    crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg4;
                    return FTD2XXInterop.Status.FT_OK;
                }

                if (str.IndexOf("B>") > -1)
                {
                    crawlContext.Dock[bayIndex].ModelType = PlatformType.PlatformTypeEg4;
                    return FTD2XXInterop.Status.FT_OK;
                }

            }//end if ftStatus == FTD2XXInterop.Status.FT_OK

            return FTD2XXInterop.Status.FT_OTHER_ERROR;

        }//end GetMonitorType2() 

        /// <summary>
        /// Sends "qs\r" and accepts only a reply of exactly 11 bytes, with up to 5 tries. CR and LF
        /// are removed before storing, so the stored serial is shorter than 11 characters when the
        /// reply contains line breaks. After the last failed try, the bay becomes EdgeCommError and
        /// the last send status is returned, which may still be FT_OK.
        /// </summary>
        private FTD2XXInterop.Status GetSerialNumber(IntPtr ftHandle, CRAWL_CONTEXT crawlContext, int bayIndex)
        {
            FTD2XXInterop.Status ftStatus = FTD2XXInterop.Status.FT_OK;
            byte[] buffer = new byte[256];
            uint numBytesTransferred;

            // we need a longer read timeout then the default 20 millisec for write delay
            uint readTimeout = 1000;
            uint writeTimeout = 1000;

            int retry = 0;

            ftStatus = FTDI_Setup(ftHandle, readTimeout, writeTimeout);

            while (ftStatus == FTD2XXInterop.Status.FT_OK && retry < 5)
            {
                Thread.Sleep(250);		// delay after mode change

                Array.Clear(buffer, 0, 256);        // clear the memory first

                ftStatus = SendBytes("qs\r", 3);					// get the serial number

                if (ftStatus == FTD2XXInterop.Status.FT_OK)
                {
                    numBytesTransferred = 11;
                    GetBytes(buffer, ref numBytesTransferred, READ_COMMAND_TIMEOUT);

                    // if we get 11 back, we assume it is a serial number
                    if (numBytesTransferred == 11)
                    {
                        string charger = System.Text.Encoding.ASCII.GetString(buffer, 0, (int)numBytesTransferred).Replace("\n", string.Empty).Replace("\r", string.Empty);

                        crawlContext.Dock[bayIndex].EdgeSerialNum = charger;

                        return FTD2XXInterop.Status.FT_OK;
                    }
                }
                ++retry;
            }
            crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeCommError;
            return ftStatus;
        }//end GetSerialNumber()


        /// <summary>
        /// Sends "pb\r" and accepts only a 6-byte reply, with up to 5 tries. After CR and LF are
        /// removed, the text after "PB " is parsed as an integer and cast to PlatformType: "PB
        /// 3\r\n" gives PlatformType value 3. Failed tries end as EdgeCommError, as in
        /// GetSerialNumber.
        /// </summary>
        private FTD2XXInterop.Status GetEdgeType(IntPtr ftHandle, CRAWL_CONTEXT crawlContext, int bayIndex)
        {
            FTD2XXInterop.Status ftStatus = FTD2XXInterop.Status.FT_OK;
            byte[] buffer = new byte[256];
            uint numBytesTransferred;

            // we need a longer read timeout then the default 20 millisec for write delay
            uint readTimeout = 1000;
            uint writeTimeout = 1000;

            int retry = 0;

            ftStatus = FTDI_Setup(ftHandle, readTimeout, writeTimeout);

            while (ftStatus == FTD2XXInterop.Status.FT_OK && retry < 5)
            {
                Thread.Sleep(250);		// delay after mode change

                Array.Clear(buffer, 0, 256);        // clear the memory first

                ftStatus = SendBytes("pb\r", 3);					// get the platform type

                if (ftStatus == FTD2XXInterop.Status.FT_OK)
                {
                    // Asking for 64 bytes means GetBytes waits about one second before reading,
                    // unless 64 bytes are queued sooner.
                    numBytesTransferred = 64;
                    GetBytes(buffer, ref numBytesTransferred, READ_COMMAND_TIMEOUT);

                    if (numBytesTransferred == 6)
                    {
                        string edgeType = System.Text.Encoding.ASCII.GetString(buffer, 0, (int)numBytesTransferred).Replace("\n",string.Empty).Replace("\r",string.Empty);
                        // A parse failure is swallowed and FT_OK is still returned, leaving
                        // ModelType unchanged (PlatformTypeInvalid after InitCrawlContext). A
                        // number that names no PlatformType value is stored as it is and fails the
                        // PlatformMap lookup later. UpdateModelTypeIfOlderUnit may then replace
                        // such a type with Eg4.
                        try
                        {
                            PlatformType str = (PlatformType)int.Parse(edgeType.Substring("PB ".Length));
                            crawlContext.Dock[bayIndex].ModelType = str;
                        }
                        catch
                        {

                        }
                        return FTD2XXInterop.Status.FT_OK;
                    }
                }
                ++retry;
            }
            crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeCommError;
            return ftStatus;
        }//end GetEdgeType()


        /// <summary>
        /// Send the first packet or a retry
        /// </summary>
        private bool SendPacket(ref string srec, string[] srecords, bool doRetry, ref int srecordIndex, ref bool lastPacket)
        {
            // Returns false once srecordIndex has passed the last record, which ends ProgramEdge's
            // loop. On a retry, the previous srec is sent again and the index stays put. The first
            // call, with srec still empty, loads a record even when doRetry is set.
            lastPacket = false;
            if (doRetry == false || srec == string.Empty)
            {
                srec = (srecordIndex < srecords.Length) ? srecords[srecordIndex] : string.Empty;  // Change srec only if not a retry
            }

            // S0 lines are not sent, but they still advance the index and return true. With
            // records S0, S1, S9: the first call only moves the index to 1, the second sends S1
            // and moves to 2, and the third sends just "S9", sets lastPacket and moves to 3.
            if (srec != string.Empty)
            {
                // Special Sauce - skip S0 lines as they seem to hang the monitor

                if (srec.Substring(0, 2) == "S0")
                {
                    // Dont send S0 to the Charger, they hang it.
                }
                else
                    if (srec.Substring(0, 2) == "S9")
                    {
                        SendBytes("S9", 2);			// last packet is special - just S9 by itself
                        lastPacket = true;
                    }
                    else
                    {
                        SendBytes(srec, (uint) srec.Length);
                    }

                if ( doRetry == false ) srecordIndex++;		// we forward only if we are not retrying
            }
            else
            {
                return false;
            }

            return true;
        }//end SendPacket()


        /// <summary>
        /// Programs the Edge
        /// </summary>
        private FTD2XXInterop.Status ProgramEdge(IntPtr ftHandle, CRAWL_CONTEXT crawlContext, int bayIndex, string[] srecords)
        {
            // Reflashes one bay in four phases, each announced by setting the bay's CurrentState
            // and Dock state so ProcessCrawlProgress can show it. The phases are: enter the boot
            // monitor; erase and count the bytes the unit sends back; send every S-record line and
            // check each reply; then tell the loader to jump to the application and start test
            // mode.
            FTD2XXInterop.Status ftStatus = FTD2XXInterop.Status.FT_OK;
            bool lastPacket;
            uint numBytesTransferred;
            int monitorRetry;
            int retry;
            uint total;
            int progress;
            string str = string.Empty;
            string srec = string.Empty;
            byte[] buffer = new byte[256];
            int srecordIndex;

            // Per-bay states are spaced CrawlStateStepsPerBay apart, so bay 2 uses Bay1EnterMon
            // plus twice that spacing. The same offset is applied for Erase, Program and Jump.
            crawlContext.CurrentState = CrawlRptState.CrawlStateBay1EnterMon + (bayIndex * (int)CrawlRptState.CrawlStateStepsPerBay);
            crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeEnteringMonitor;       // here once

            // need a longer read timeout then the default 20 millisec for write delay

            uint readTimeout = 2500;
            uint writeTimeout = 2500;

            ftStatus = FTDI_Setup(ftHandle, readTimeout, writeTimeout);

            Thread.Sleep(250);		// delay after mode change

            monitorRetry = 5;		// enter monitor do while

            // Up to 5 attempts, each sending "=mon\r" or "-mon\r" by model type. A reply
            // containing "*\r\n" costs an attempt. Otherwise, after 500 ms, a single prompt
            // character is sent. A reply with a known prompt, or without "*\r\n", leaves the loop;
            // a reply showing only the failure marker costs an attempt; no reply at all waits 10 s
            // first. Both a break and the last attempt lead on to the erase step.
            do
            {
                Array.Clear(buffer, 0, 256);        // clear the memory first

                str = (crawlContext.Dock[bayIndex].ModelType >= PlatformType.PlatformTypeEg4) ? "=mon\r" : "-mon\r";

                ftStatus = SendBytes(str, 5);					// enter monitor

                if (ftStatus == FTD2XXInterop.Status.FT_OK)
                {
                    numBytesTransferred = 256;
                    GetBytes(buffer, ref numBytesTransferred, READ_COMMAND_TIMEOUT);

                    str = System.Text.Encoding.ASCII.GetString(buffer, 0, (int)numBytesTransferred);
                    if (str.IndexOf("*\r\n") == -1)		// Redundant BOOT failure check.
                    {
                        Thread.Sleep(500);		// delay after loading '*' prompt.   - NO delay causes problems

                        str = (crawlContext.Dock[bayIndex].ModelType >= PlatformType.PlatformTypeEg4) ? "=" : "-";

                        if (SendBytes(str, 1) == FTD2XXInterop.Status.FT_OK)			// make sure we are not in a MON mode
                        {
                            numBytesTransferred = 256;
                            GetBytes(buffer, ref numBytesTransferred, READ_COMMAND_TIMEOUT);

                            if (numBytesTransferred > 0)
                            {
                                str = System.Text.Encoding.ASCII.GetString(buffer, 0, (int)numBytesTransferred);

                                if (str.IndexOf("R7B>") > -1 ||	//R7B - string/eg5+
                                    str.IndexOf("R5B>") > -1 ||	//R5B - string/eg5+
                                    str.IndexOf("B>") > -1 ||	//B - bin/eg5+
                                    str.IndexOf("R3>") > -1 ||	//R3 - string/eg3-4
                                    str.IndexOf("RD>") > -1 ||	//RD - bin/eg3-4
                                    str.IndexOf("*\r\n") == -1)	//no '*' - no boot failure
                                {
                                    break;
                                }

                                --monitorRetry;
                                continue;
                            }
                            else
                            {
                                Thread.Sleep(10 * 1000);
                            }
                        }
                    }
                }
                else
                {
                    // SendBytes() fails only from timeout.
                    return ftStatus;
            	}

                --monitorRetry;
            }
            while (monitorRetry > 0);

            Thread.Sleep(3 * 1000);	// Give the Edge time to get back 'R'

            // Both queues are purged after the 3 s wait, so monitor text still queued does not
            // count toward the erase reply below.
            ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_Purge(ftHandle, FT_PURGE_RX | FT_PURGE_TX);	// purge for the "S" after one "got it" response


            crawlContext.CurrentState = CrawlRptState.CrawlStateBay1Erase + (bayIndex * (int)CrawlRptState.CrawlStateStepsPerBay);
            crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeErasing;

            // erase the part

            crawlContext.Dock[bayIndex].Progress = 0;        // understand that erase implies 0% programming

            Array.Clear(buffer, 0, 256);        // clear the memory first

            // After "e", the unit's reply is counted: 200 bytes are expected from models at or
            // above Eg4, and 132 from others.
            SendBytes("e", 1);

            // we expect constants back immediately from the unit - [siSampleLength siConstantRev siConstants]
            // we don't put them in step 3 because a erase could happen - we never want to erase the step 3 part.

            total = (uint)((crawlContext.Dock[bayIndex].ModelType >= PlatformType.PlatformTypeEg4) ? 200 : 132);          //  200 : 132 bytes are the the expected sizes of the EEPROM contents
            monitorRetry = 15;

            uint bytesReceived = 0;

            // Up to 15 passes, one second apart, each requesting only what is still missing: if
            // 120 of 200 bytes arrive in the first pass, the next asks for 80. Each read lands at
            // the start of buffer, so the data is counted, not kept. If bytesReceived is zero
            // here, the programming loop runs one pass and the bay ends as EdgeCommError.
            do
            {
                // we sleep at 1 second at a time so that user abort can take effect..
                Thread.Sleep(1000);
                numBytesTransferred = total - bytesReceived;
                GetBytes(buffer, ref numBytesTransferred, READ_COMMAND_TIMEOUT);

                bytesReceived += numBytesTransferred;

                --monitorRetry;
            }
            while (bytesReceived < total && monitorRetry > 0);
            // CURRENT_REV doubles as a 100 ms pause here.
            Thread.Sleep(CURRENT_REV);

            // CrawlCancel is checked here and in the programming loop's condition. A cancel seen
            // here sets CrawlStatus, a message and FT_FAILED_TO_WRITE_DEVICE, and the bay stays in
            // EdgeErasing.
            if (crawlContext.CrawlCancel == false)
        	{
                crawlContext.CurrentState = CrawlRptState.CrawlStateBay1Program + (bayIndex * (int)CrawlRptState.CrawlStateStepsPerBay);
                crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeProgramming;

                // program the part
		        srecordIndex = 0;
        		Array.Clear(buffer, 0, 256);        // clear the memory first

                ftStatus = SendBytes("p", 1);		// tell bootloader to program

		        Thread.Sleep(10);
                numBytesTransferred = 32;
                // The reply to "p" is read into buffer only to take it off the receive queue; its
                // content is not examined.
                ftStatus = GetBytes(buffer, ref numBytesTransferred, READ_COMMAND_TIMEOUT);	// 'p'

                bool doRetry = false;
                bool packetSent = false;

                // retry drops by one on every pass and returns to MAX_LINE_RETRIES after each
                // accepted reply. So 16 passes in a row without an accepted reply end the loop
                // with retry at 0, and the bay is marked EdgeCommError.
                retry = MAX_LINE_RETRIES;

		        do 
		        {
			        Thread.Sleep(6);            // delay each loop pass so we don't miss a bit returned.

			        // if srcordIndex is 0, this is the start of srec bootloader processing
			        lastPacket = false;
			        // lastPacket is cleared before each call and set by SendPacket only for the S9
			        // line, which selects the longer reply timeout.
			        packetSent = SendPacket(ref srec, srecords, doRetry, ref srecordIndex, ref lastPacket);
				    // Replies are checked only when a line was sent and the index is past 1, so no
				    // reply is read after the first record.
				    if (packetSent && srecordIndex > 1)	// we want to catch errors that occurred with the last srecord line, the first line is just "S0" with some version info in it, this crashes intel interplex
				    {
					     // Progress is the share of records passed, scaled to 100: index 250 of
					     // 1000 records gives 25. The cap keeps the value at 100 at most.
					     progress = ( srecordIndex * CURRENT_REV ) / srecords.Length;
					    if ( progress > CURRENT_REV )
					    {
						    progress = CURRENT_REV;
					    }

            			crawlContext.Dock[bayIndex].Progress = progress;

                        Thread.Sleep(10);
					    Array.Clear(buffer, 0, 256);        // clear the memory first
					    uint replyBytesReceived = 0;
					    monitorRetry = 2;
                        // Replies are 3 bytes for models at or above Eg4 and 5 bytes for others.
                        // The inner loop makes at most two reads, copying each chunk after the
                        // bytes already received.
                        total = (uint)((crawlContext.Dock[bayIndex].ModelType >= PlatformType.PlatformTypeEg4) ? 3 : 5);

                        byte[] tempBuffer = new byte[256];
         
					    do 
					    {
                            numBytesTransferred = total - replyBytesReceived;                                
                            // Timeouts count 10 ms polls: about 50 ms for ordinary lines, and
                            // about 500 ms for the final S9 line.
                            ftStatus = GetBytes(tempBuffer, ref numBytesTransferred, lastPacket ? READ_UPDATE_TIMEOUT_LAST : READ_UPDATE_TIMEOUT);
                            Array.Copy(tempBuffer, 0, buffer, (int)replyBytesReceived, (int)numBytesTransferred);
                            replyBytesReceived += numBytesTransferred;
						    --monitorRetry;
					    }
					    while (ftStatus == FTD2XXInterop.Status.FT_OK && ( replyBytesReceived < total && monitorRetry > 0 ));		// note that total may change in the middle

					    // Only the first read failure since InitCrawlContext is reported: it
					    // stores CrawlStatus 1 and a message with the record index and first reply
					    // byte, reads the trailing bytes, and returns. If CrawlStatus is already
					    // nonzero, the loop carries on and the reply checks below decide whether
					    // the line is sent again.
					    if ( ftStatus != FTD2XXInterop.Status.FT_OK )
					    {
						    if ( crawlContext.CrawlStatus == 0 )
						    {
							    crawlContext.CrawlStatus = 1;

                                crawlContext.CrawlStatusText = string.Format("ProgErr: Idx=0x{0:x}x Buf=0x{1:x} num={2} Status={3}",
                                                                 srecordIndex, buffer[0],numBytesTransferred, ftStatus);

                                ftStatus = GetBytes(buffer, ref numBytesTransferred, READ_COMMAND_TIMEOUT);	// trailing chars that broke us

                                return ftStatus;
						    }//end if ( crawlContext.CrawlStatus == 0 )

					    }//end if ( ftStatus != FTD2XXInterop.Status.FT_OK )

                        // Newer models must answer with a last read of exactly 3 bytes starting
                        // with "ACK" or "ok\r". Older models accept a last read of exactly 5
                        // bytes, whatever its content. Any other reply sends the same line again
                        // on the next pass.
                        if (crawlContext.Dock[bayIndex].ModelType >= PlatformType.PlatformTypeEg4)
					    {
                            str = System.Text.Encoding.ASCII.GetString(buffer, 0, (int)numBytesTransferred);

						    if (  ( numBytesTransferred == (uint)3  && str.StartsWith("ACK") ) || 
							    ( numBytesTransferred == (uint)3  && str.StartsWith("ok\r")))
						    {
							    doRetry = false;	// programming was ok - we want to send another packet if we have more in the buffer
							    retry = MAX_LINE_RETRIES;
						    }
						    else
						    {
							    doRetry = true;		// there is error text in the reply buffer
						    }
                        }
                        else
                        {// total 4/2 5's are incorrect replies:
						    // BO7901070100\r
						    // V/N ERR\r
						    // OV ERR\r
						    // R<\r  (sometimes)
						    // matches early on in the file got into this loop?
						    doRetry = ( numBytesTransferred == (uint)5 ) ? false : true;

						    if ( doRetry == false )
						    {
							    retry = MAX_LINE_RETRIES;
						    }
					    }//end if ( crawlContext.ModelType >= PlatformTypeEg4 )

					    // STRANGE command syntax!
					    // retrys are set by doRetry
					    // we might not have to retry, but we don't move to the next packet
					    // if doRetry is not set

				    }//end if ( packetSent && srecordIndex > 1 )
				
				    // The loop ends when SendPacket has no line left, on cancel, when retries run
				    // out, or when the erase step counted no bytes. The pass that finds no line
				    // left still decrements retry.
				    --retry;
		        }
		        while (packetSent && bytesReceived > (uint)0 && !crawlContext.CrawlCancel && retry > 0); // get out when there are no more packets to send


        		if (retry > 0 && bytesReceived > 0)	// a unit that sent nothing back after the erase was not programmed
        		{
                    crawlContext.CurrentState = CrawlRptState.CrawlStateBay1Jump + (bayIndex * (int)CrawlRptState.CrawlStateStepsPerBay);
                    crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeBooting;
			
			        // need to jump to main and see what we have
			
			        Thread.Sleep(9 * 1000);	// program flash may take a bit, check out the delta after we turn on test mode - 8 seconds is pretty safe
			
                    ftStatus = SendBytes("g", 1);		// tell bootloader to jump to main - the g command may not always be present

			        Array.Clear(buffer, 0, 2);        // clear the memory first
                    // The read asks for as many bytes as numBytesTransferred still holds from the
                    // last reply read. Any bytes received lead to test mode with "0\r"; no reply
                    // skips it.
                    ftStatus = GetBytes(buffer, ref numBytesTransferred, READ_COMMAND_TIMEOUT);
                    
			        if ( ftStatus == FTD2XXInterop.Status.FT_OK && numBytesTransferred > 0 )		// charger may reply with ?????? or bad CRC if the part is bust
			        {
				        Thread.Sleep(50);

				        ftStatus = SendBytes("0\r", 2);	// execute test mode

				        if ( ftStatus == FTD2XXInterop.Status.FT_OK )
				        {
					        Thread.Sleep(4 * 1000);	// test passed - should be just T now we hope.
				        }
                    }

                    // The bay is marked up to date once this branch is reached, whatever the jump
                    // and test-mode replies were.
                    crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeUpToDate;
                }
        		else
        		{
                    crawlContext.Dock[bayIndex].IsPresent = DevicePresentState.EdgeCommError;
                    ftStatus = FTD2XXInterop.Status.FT_FAILED_TO_WRITE_DEVICE;
                }
    	    }
	        else
	        {
                crawlContext.CrawlStatus = 1;

                crawlContext.CrawlStatusText = string.Format("ProgErr: User Cancelled.");

                ftStatus = FTD2XXInterop.Status.FT_FAILED_TO_WRITE_DEVICE;
	        }

            return ftStatus;

        }//end ProgramEdge()


        /// <summary>
        /// Returns the S-record lines for the platform at positions 0 to 3 of PlatformMap. On first
        /// use it loads them through the view and caches the lines and version per platform type in
        /// the crawl context; later calls for the same type reuse both. Any other index returns
        /// null and leaves firmwareVersion as it was passed in.
        /// </summary>
        private string[] LoadSRecordsFromSource(CRAWL_CONTEXT crawlContext, int platformIndex, ref string firmwareVersion)
        {
            string[] srecords = null;
            PlatformType type = PlatformType.PlatformTypeInvalid;
            if (platformIndex > -1 && platformIndex < 4)
            {
                type = PlatformMap[platformIndex].Type;
                crawlContext.Srecords.TryGetValue(type, out srecords);

                if (srecords == null)
                {
                    srecords = _view.LoadFirmwareFromSource(type, crawlContext.Dock[platformIndex].EdgeSerialNum, platformIndex, ref firmwareVersion);
                    crawlContext.Srecords.Add(type, srecords);
                    crawlContext.FirmwareRevisions.Add(type, firmwareVersion);
                }
                else
                {
                    // A cached type returns its stored version, so every bay of that platform is
                    // compared with the same version during one crawl.
                    firmwareVersion = crawlContext.FirmwareRevisions[type];
                }            
            }

            return srecords;

        }//end LoadSRecordsFromSource()


        // Sets up the opened FTD2XX device: baud rate, data format, flow control, DTR toggle, purge and timeouts
        private static FTD2XXInterop.Status FTDI_Setup(IntPtr ftHandle, uint readTimeout, uint writeTimeout)
        {
            // Applies 115200 baud, data characteristics 8, 1, 0, no flow control, a
            // clear-set-clear DTR sequence, a purge of both queues and the given timeouts in
            // milliseconds. It stops at the first failing step and returns that status. Every
            // dialogue helper calls it first, so starting one discards whatever the previous
            // dialogue left unread.
            FTD2XXInterop.Status ftStatus = FTD2XXInterop.Status.FT_OK;

            ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_SetBaudRate(ftHandle, 115200u);
            if (ftStatus != FTD2XXInterop.Status.FT_OK)
            {
                return ftStatus;
            }

            ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_SetDataCharacteristics(ftHandle, 8, 1, 0);
            if (ftStatus != FTD2XXInterop.Status.FT_OK)
            {
                return ftStatus;
            }

            ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_SetFlowControl(ftHandle, FT_FLOW_NONE, 0, 0);
            if (ftStatus != FTD2XXInterop.Status.FT_OK)
            {
                return ftStatus;
            }

            ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_ClrDtr(ftHandle);
            if (ftStatus != FTD2XXInterop.Status.FT_OK)
            {
                return ftStatus;
            }

            ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_SetDtr(ftHandle);
            if (ftStatus != FTD2XXInterop.Status.FT_OK)
            {
                return ftStatus;
            }

            ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_ClrDtr(ftHandle);
            if (ftStatus != FTD2XXInterop.Status.FT_OK)
            {
                return ftStatus;
            }

            ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_Purge(ftHandle, FT_PURGE_RX | FT_PURGE_TX);
            if (ftStatus != FTD2XXInterop.Status.FT_OK)
            {
                return ftStatus;
            }

            ftStatus = (FTD2XXInterop.Status)FTD2XXInterop.FT_SetTimeouts(ftHandle, readTimeout, writeTimeout);

            return ftStatus;
        }//end FTDI_Setup()

        /// <summary>
        /// Writes through the _ftHandle field, not through any handle a caller received. totalBytes
        /// must match the text passed, e.g. 4 for "rev\r", and the count actually written is not
        /// returned.
        /// </summary>
        private FTD2XXInterop.Status SendBytes(string data, uint totalBytes)
        {
            uint numBytesTransferred = 0;
            FTD2XXInterop.Status status = (FTD2XXInterop.Status)FTD2XXInterop.FT_Write(_ftHandle, data, totalBytes, ref numBytesTransferred);
            return status;
        }

        /// <summary>
        /// Queries the driver for the number of bytes available in the in coming 
        /// data queue and then reads them. If the driver claims more bytes than
        /// desired, then it reads only the desired number.
        /// </summary>
        private FTD2XXInterop.Status GetBytes(byte[] pBuf, ref uint numBytes, uint timeout)
        {
            // Polls the receive queue every 10 ms, counting timeout down by one per poll, until
            // numBytes are queued or the count reaches 0; a timeout of 100 waits about one second.
            // It then reads the smaller of the queued and requested counts, so with 11 requested
            // and 15 queued it reads 11 and leaves 4. If nothing is queued, numBytes becomes 0 and
            // no read is made.
            uint numBytesTransferred = (uint)0;
            FTD2XXInterop.Status status = (FTD2XXInterop.Status)FTD2XXInterop.FT_GetQueueStatus(_ftHandle, ref numBytesTransferred);
            while ((numBytesTransferred < numBytes) && (timeout > (uint)0) && (FTD2XXInterop.Status.FT_OK == status))
            {
                Thread.Sleep(10);
                status = (FTD2XXInterop.Status)FTD2XXInterop.FT_GetQueueStatus(_ftHandle, ref numBytesTransferred);
                --timeout;
            }

            if (numBytesTransferred > (uint)0)
            {
                if (numBytesTransferred > numBytes)
                {
                    numBytesTransferred = numBytes;
                }
                status = (FTD2XXInterop.Status)FTD2XXInterop.FT_Read(_ftHandle, pBuf, numBytesTransferred, ref numBytesTransferred);
            }

            numBytes = numBytesTransferred;
            return status;
        }//end GetBytes()

        //  Using the FDTI result status it will return the string value
        //  of FT_Status returned from a user space call
        //  Documentation taken from FTD2xx.h
        private string FtErrorLookup(FTD2XXInterop.Status ftStatus)
        {
            // Used for the dock-open error text in CrawlThread. Each known status gets its own
            // name, and other values give "(Unknown Error)".
            string str = string.Empty;
            switch (ftStatus)
            {
                case FTD2XXInterop.Status.FT_OK:
                    str = "FT_OK";
                    break;
                case FTD2XXInterop.Status.FT_INVALID_HANDLE:
                    str = "FT_INVALID_HANDLE";
                    break;
                case FTD2XXInterop.Status.FT_DEVICE_NOT_FOUND:
                    str = "FT_DEVICE_NOT_FOUND";
                    break;
                case FTD2XXInterop.Status.FT_DEVICE_NOT_OPENED:
                    str = "FT_DEVICE_NOT_OPENED";
                    break;
                case FTD2XXInterop.Status.FT_IO_ERROR:
                    str = "FT_IO_ERROR";
                    break;
                case FTD2XXInterop.Status.FT_INSUFFICIENT_RESOURCES:
                    str = "FT_INSUFFICIENT_RESOURCES";
                    break;
                case FTD2XXInterop.Status.FT_INVALID_PARAMETER:
                    str = "FT_INVALID_PARAMETER";
                    break;
                case FTD2XXInterop.Status.FT_INVALID_BAUD_RATE:
                    str = "FT_INVALID_BAUD_RATE";
                    break;
                case FTD2XXInterop.Status.FT_DEVICE_NOT_OPENED_FOR_ERASE:
                    str = "FT_DEVICE_NOT_OPENED_FOR_ERASE";
                    break;
                case FTD2XXInterop.Status.FT_DEVICE_NOT_OPENED_FOR_WRITE:
                    str = "FT_DEVICE_NOT_OPENED_FOR_WRITE";
                    break;
                case FTD2XXInterop.Status.FT_FAILED_TO_WRITE_DEVICE:
                    str = "FT_FAILED_TO_WRITE_DEVICE";
                    break;
                case FTD2XXInterop.Status.FT_EEPROM_READ_FAILED:
                    str = "FT_EEPROM_READ_FAILED";
                    break;
                case FTD2XXInterop.Status.FT_EEPROM_WRITE_FAILED:
                    str = "FT_EEPROM_WRITE_FAILED";
                    break;
                case FTD2XXInterop.Status.FT_EEPROM_ERASE_FAILED:
                    str = "FT_EEPROM_ERASE_FAILED";
                    break;
                case FTD2XXInterop.Status.FT_EEPROM_NOT_PRESENT:
                    str = "FT_EEPROM_NOT_PRESENT";
                    break;
                case FTD2XXInterop.Status.FT_EEPROM_NOT_PROGRAMMED:
                    str = "FT_EEPROM_NOT_PROGRAMMED";
                    break;
                case FTD2XXInterop.Status.FT_INVALID_ARGS:
                    str = "FT_INVALID_ARGS";
                    break;
                case FTD2XXInterop.Status.FT_NOT_SUPPORTED:
                    str = "FT_NOT_SUPPORTED";
                    break;
                case FTD2XXInterop.Status.FT_OTHER_ERROR:
                    str = "FT_OTHER_ERROR";
                    break;
                case FTD2XXInterop.Status.FT_DEVICE_LIST_NOT_READY:
                    str = "FT_DEVICE_LIST_NOT_READY";
                    break;
                default:
                    str = "(Unknown Error)";
                    break;
            }

            return str;

        }//end FtErrorLookup()

        /// <summary>
        /// Scans PlatformMap until the sentinel row. A type not listed, including
        /// PlatformTypeInvalid itself, returns PlatformIndexInvalid.
        /// </summary>
        private PlatformIndex GetPlatformIndexFromType(PlatformType Type)
        {
            for (int i = 0; PlatformMap[i].Type != PlatformType.PlatformTypeInvalid; ++i)
            {
                if (PlatformMap[i].Type == Type)
                {
                    return PlatformMap[i].Index;
                }
            }
            return PlatformIndex.PlatformIndexInvalid;
        }

        #endregion

        #region Ids

        /// <summary>
        /// Column positions within a bay's row; ColIdx_Last equals the number of columns.
        /// </summary>
        private enum ColIdxId
        {
            ColIdx_Note     = 0,        // EdgeUpdateStatus ie "Waiting", "Done"
            ColIdx_Rev      = 1,        // Edge firmware revision number
            ColIdx_SN       = 2,        // Edge serial number
            ColIdx_Label    = 3,        // Bay number (user facing)
            ColIdx_Last     = 4
        }

        /// <summary>
        /// BayIdx_BayLast (5) is the exclusive bound that ProcessCrawlProgress checks computed bay
        /// indexes against.
        /// </summary>
        private enum BayIdxId
        {
            BayIdx_Bay1     = 0,
            BayIdx_Bay2     = 1,
            BayIdx_Bay3     = 2,
            BayIdx_Bay4     = 3,
            BayIdx_Bay5     = 4,
            BayIdx_BayLast  = 5
        }

        #endregion
        
        #region Private Fields
       
        /// <summary>
        /// Set once in the constructor. It is called from the worker thread
        /// (ProcessStartedCrawling, LoadFirmwareFromSource, and AddDumpString through
        /// CheckFirmwareRev) as well as from ProcessCrawlProgress.
        /// </summary>
        IEdgeUpdaterView _view;

        /// <summary>
        /// The controller's single FTD2XX handle. InitCrawlContext opens it briefly per device and
        /// CrawlThread holds it for the whole crawl, each resetting it to IntPtr.Zero after
        /// closing. SendBytes, GetBytes and GetVidPid use it directly.
        /// </summary>
        IntPtr _ftHandle = IntPtr.Zero;

        /// <summary>
        /// Starts empty, and InitCrawlContext replaces it with one entry per listed device.
        /// </summary>
        EdgeDockInfo[] _edgeDockInfo = new EdgeDockInfo[0];

        #endregion
    }//end public class EdgeUpdateController
}
