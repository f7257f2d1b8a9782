using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Lists the serial ports of the machine and raises PortsChanged (on a pool thread) when a
    /// port comes or goes, e.g. when a USB-serial cable is plugged in.
    /// </summary>
    public class SerialPortHelper
    {
        private const int PollInterval = 1000;

        private List<string> _ports;
        private Timer _timer;

        public event EventHandler<PortsChangedArgs> PortsChanged;

        public SerialPortHelper()
        {
            _ports = GetAvailableSerialPorts();
            _timer = new Timer(Timer_Tick, null, PollInterval, PollInterval);
        }

        #region Public Methods

        /// <summary>
        /// The names of the serial ports, sorted (e.g. "COM1", "COM3").
        /// </summary>
        public List<string> GetAvailableSerialPorts()
        {
            List<string> ports = SerialPort.GetPortNames().Distinct().ToList();
            ports.Sort(StringComparer.OrdinalIgnoreCase);
            return ports;
        }

        /// <summary>
        /// Stops watching the ports.
        /// </summary>
        public void CleanUp()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        #endregion

        #region Private Methods

        private void Timer_Tick(object state)
        {
            List<string> ports = GetAvailableSerialPorts();
            if (ports.SequenceEqual(_ports))
                return;

            _ports = ports;
            EventHandler<PortsChangedArgs> handler = PortsChanged;
            if (handler != null)
                handler(this, new PortsChangedArgs());
        }

        #endregion
    }
}
