/*
 * Holds what charger enumeration learned about one device in a bay: the bay index, revision,
 * serial numbers, identity string and model, plus a status, handle and identifier that can be
 * changed later. The constructor marks the device not ready when its serial number is empty or
 * contains Unknown, or when the model value is zero. Clone builds an independent EdgeDevice from
 * the current field values.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace MIREVEX.EdgeModule.Communication
{
    public class EdgeDevice
    {

        #region members
        private int _id;
        private string _rev = string.Empty;
        private string _deviceSN = string.Empty;
        private string _chargerSN = string.Empty;
        private string _identifier = string.Empty;
        private DependencyObject _handle;
        private EdgeDeviceStatus _edStatus;
        private EdgeModelTypes _modelID;
        #endregion


        #region properties


        [ReadOnly(true)]
        public int BayId
        {
            get { return _id; }
        }

        [ReadOnly(true)]
        public string Rev
        {
            get { return _rev; }
        }

        [ReadOnly(true)]
        public string SerialNumber
        {
            get { return _deviceSN; }
        }

        [ReadOnly(true)]
        public string ChargerSerialNumber
        {
            get { return _chargerSN; }
        }

        public string Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }
        /// <summary>
        /// Appends the serial number in parentheses when it differs from the identifier. Identifier
        /// EG-A with serial 1234 gives "EG-A(1234)", and equal values give just the identifier.
        /// </summary>
        public string AlternateIdentifier
        {
            get
            {
                string ident = _identifier;
                if (_identifier != _deviceSN)
                    ident += "(" + _deviceSN + ")";
                return ident;
            }
        }

        /// <summary>
        /// Clone copies this reference, so a clone points to the same DependencyObject as its
        /// source.
        /// </summary>
        public DependencyObject Handle
        {
            get { return _handle; }
            set { _handle = value; }
        }

        public EdgeDeviceStatus DeviceStatus
        {
            get { return _edStatus; }
            set { _edStatus = value; }
        }

        [ReadOnly(true)]
        public EdgeModelTypes ModelID
        {
            get { return _modelID; }
        }

        #endregion

        public EdgeDevice(int id, string rev, string deviceSN, string ident, string chargerSN)
            : this(id, rev, deviceSN, ident, chargerSN, EdgeModelTypes.Unknown)
        {

        }

        /// <summary>
        /// Status starts as Ready, and the two checks below can each make the device NotReady on
        /// their own.
        /// </summary>
        public EdgeDevice(int id, string rev, string deviceSN, string ident, string chargerSN, EdgeModelTypes modelID)
        {
            _id = id;
            _rev = rev;
            _chargerSN = chargerSN;
            _edStatus = EdgeDeviceStatus.Ready;

            _deviceSN = deviceSN;
            _identifier = ident;
            _modelID = modelID;

            //device sn is used to graphically refer to to the device ... set it here if necessary
            if ((deviceSN.Length < 1) || (deviceSN.IndexOf("Unknown") != -1))
            {
                // An empty serial number, or one containing the English word Unknown, is replaced
                // by a fixed error label, so SerialNumber no longer holds the value passed in. A
                // null deviceSN throws on the Length check.
                _deviceSN = "Device Error!";
                _edStatus = EdgeDeviceStatus.NotReady;
            }

            // The model is compared by its numeric value zero; which EdgeModelTypes member that is
            // depends on the enum.
            if (modelID == 0)
                _edStatus = EdgeDeviceStatus.NotReady;
        }

        /// <summary>
        /// Copies the values through the source's properties, so an error label or status already
        /// set is kept as it is rather than recomputed. Clone returns the copy as object, so
        /// callers cast it back.
        /// </summary>
        protected EdgeDevice(EdgeDevice clone)
        {
            _id = clone.BayId;
            _rev = clone.Rev;
            _deviceSN = clone.SerialNumber;
            _chargerSN = clone.ChargerSerialNumber;
            _identifier = clone.Identifier;
            _handle = clone.Handle;
            _edStatus = clone.DeviceStatus;
            _modelID = clone.ModelID;
        }

        public object Clone()
        {
            return new EdgeDevice(this);
        }

    }
}
