/*
 * Downloads the sessions of the checked Edge instruments one after another: each instrument's memory is read by
 * XModem into a session file named after its serial number and the time (serial_yyyymmdd_hhmmss.SES, as the
 * session parser names a session) in DownloadDirectory, and the file is handed to the host's create-module
 * callback, which converts it. Each step is told through OnDownloadEvent; when a file can't be converted the user
 * is asked through OnDownloadConfirm whether to go on with the other instruments. Complete ends every run.
 */
using System;
using System.IO;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Controls;
using MIREVEX.EdgeModule.Communication;
using MIREVEX.Localizer;

namespace MIREVEX.EdgeModule
{
    public class EdgeFileDownload
    {
        public event DownloadEvent OnDownloadEvent;
        public event DownloadConfirm OnDownloadConfirm;

        private readonly CreateModuleCallback _createModule;
        private readonly EdgeDownloadPanel _panel;

        public EdgeFileDownload(CreateModuleCallback createModule, EdgeDownloadPanel panel)
        {
            _createModule = createModule;
            _panel = panel;
            DownloadDirectory = string.Empty;
        }

        /// <summary>
        /// The folder the session files are written to
        /// </summary>
        public string DownloadDirectory { get; set; }

        /// <summary>
        /// Downloads each of the devices (checked in the tree), clearing an instrument's memory after its download
        /// when clearMemory is set.
        /// </summary>
        public void Download(bool clearMemory, EdgeTreeViewCtrl tree, EdgeDevices devices)
        {
            _panel.PROGRESSBAR_DownloadProgress.Maximum = Math.Max(devices.Count, 1);
            foreach (EdgeDevice device in devices)
            {
                Raise(EventType.DownloadStart, device.AlternateIdentifier);
                string fileName = Path.Combine(DownloadDirectory, string.Format("{0}_{1:yyyyMMdd_HHmmss}.SES", device.SerialNumber, DateTime.Now));

                XModem xmodem = new XModem();
                if (!xmodem.Open(device.BayId, device.ChargerSerialNumber))
                {
                    Raise(EventType.CommunicationError, null);
                    continue;
                }
                XModem.RetrieveFileResult result;
                try
                {
                    xmodem._device.Wake();
                    result = xmodem.RetrieveFile(fileName);
                    if (result == XModem.RetrieveFileResult.Success && clearMemory)
                    {
                        xmodem.ClearData();
                    }
                }
                finally
                {
                    xmodem.Close(device.ChargerSerialNumber);
                }

                if (result != XModem.RetrieveFileResult.Success)
                {
                    Raise(EventType.DownloadError, result == XModem.RetrieveFileResult.NoData ? MIREVEXLocalizer.TranslateString("No sessions in the instrument") : null);
                    continue;
                }
                Raise(EventType.DownloadComplete, fileName);

                Raise(EventType.ExtractStart, fileName);
                try
                {
                    _createModule(fileName, null);
                    Raise(EventType.ExtractComplete, fileName);
                }
                catch (Exception ex)
                {
                    Raise(EventType.ExtractError, ex.Message);
                    if (OnDownloadConfirm != null && OnDownloadConfirm(ConfirmType.ExtractUnrecognizedData, string.Format(MIREVEXLocalizer.TranslateString("The session file {0} could not be converted: {1}. Go on with the other instruments?"), fileName, ex.Message)) == QMessageBoxResult.Cancel)
                    {
                        break;
                    }
                }
            }
            Raise(EventType.Complete, null);
        }

        private void Raise(EventType type, object parameter)
        {
            DownloadEvent handler = OnDownloadEvent;
            if (handler != null)
            {
                handler(type, parameter);
            }
        }
    }
}
