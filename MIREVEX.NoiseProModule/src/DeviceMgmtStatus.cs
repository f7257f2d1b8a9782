/*
 * Holds a device's name, status and extra status details, and a CollectionBase-derived list of
 * these records. A record built from a name alone starts as Pending, and SetStatus changes status
 * and details together. The collection's typed members all go through the inner List. Its hooks
 * reject any item whose runtime type is not exactly DeviceMgmtStatus.
 */
using System;


namespace MIREVEX.NoiseProModule
{
	public class DeviceMgmtStatus
	{
	    private string _deviceName;
	    private DeviceMgmtStatusType _currentStatus;
	    private string _statusExtraDetails;

	    public string DeviceName
	    {
	        get { return _deviceName; }
	        set { _deviceName = value; }
	    }

	    public DeviceMgmtStatusType Status
	    {
	        get { return _currentStatus; }
	        set { _currentStatus = value; }
	    }

	    public string StatusExtraDetails
	    {
	        get { return _statusExtraDetails; }
	        set { _statusExtraDetails = value; }
	    }

	    

	    /// <summary>
	    /// Leaves both strings null and the status at the enum's default value.
	    /// </summary>
	    public DeviceMgmtStatus()
		{
		}

	    /// <summary>
	    /// Chains to the two-argument constructor with Pending and leaves StatusExtraDetails null.
	    /// </summary>
	    public DeviceMgmtStatus(string deviceName)
            : this(deviceName, DeviceMgmtStatusType.Pending)
	    {

	    }

        public DeviceMgmtStatus(string deviceName, DeviceMgmtStatusType status)
        {
            DeviceName = deviceName;
            Status = status;
        }

	    /// <summary>
	    /// Sets both values in one call, so a status change always replaces the previous details,
	    /// even when extraDetails is null.
	    /// </summary>
	    public void SetStatus(DeviceMgmtStatusType status, string extraDetails)
	    {
	        Status = status;
	        StatusExtraDetails = extraDetails;
	    }


	}

    public class DeviceStatusCollection : System.Collections.CollectionBase
    {
        public DeviceStatusCollection()
        {

        }

        public DeviceMgmtStatus this[int index]
        {
            get { return (DeviceMgmtStatus)this.List[index]; }
            set { this.List[index] = value; }
        }

        public int Add(DeviceMgmtStatus value)
        {
            // Returns the index of the new item; OnValidate and OnInsert run first and throw if
            // the type is wrong, and nothing is added then.
            return this.List.Add(value);
        }

        public int IndexOf(DeviceMgmtStatus value)
        {
            return this.List.IndexOf(value);
        }
        public void Insert(int index, DeviceMgmtStatus value)
        {
            this.List.Insert(index, value);
        }

        public void Remove(DeviceMgmtStatus value)
        {
            this.List.Remove(value);
        }
        public bool Contains(DeviceMgmtStatus value)
        {
            return (this.List.Contains(value));
        }

        protected override void OnInsert(int index, Object value)
        {
            // Compares exact runtime types, so a subclass of DeviceMgmtStatus is refused, and a
            // null item makes value.GetType() throw NullReferenceException.
            if (value.GetType() != System.Type.GetType("MIREVEX.NoiseProModule.DeviceMgmtStatus"))
                throw new ArgumentException("value must be of type DeviceMgmtStatus.", "value");
        }

        protected override void OnRemove(int index, Object value)
        {
            if (value.GetType() != System.Type.GetType("MIREVEX.NoiseProModule.DeviceMgmtStatus"))
                throw new ArgumentException("value must be of type DeviceMgmtStatus.", "value");
        }

        protected override void OnSet(int index, Object oldValue, Object newValue)
        {
            if (newValue.GetType() != System.Type.GetType("MIREVEX.NoiseProModule.DeviceMgmtStatus"))
                throw new ArgumentException("newValue must be of type DeviceMgmtStatus.", "newValue");
        }

        /// <summary>
        /// CollectionBase calls this before every insert, set and remove made through List, so the
        /// other hooks repeat its check.
        /// </summary>
        protected override void OnValidate(Object value)
        {
            if (value.GetType() != System.Type.GetType("MIREVEX.NoiseProModule.DeviceMgmtStatus"))
                throw new ArgumentException("value must be of type DeviceMgmtStatus.");
        }
    }
}
