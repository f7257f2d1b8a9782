namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// Where a study was taken: latitude and longitude as text, a location text, the altitude in
    /// tenths of a metre and the UTC time of the fix.
    /// </summary>
    public class GPSLocationObject : SESObject
    {
        #region Public fields
        public ushort StudyTag;
        public string LatitudeString;
        public string LongitudeString;
        public string GPSLocation;
        public uint Altitude;
        public byte UTC_Hours;
        public byte UTC_Minutes;
        public byte UTC_Seconds;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.GPSLocation; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            stream.Text(ref LatitudeString);
            stream.Text(ref LongitudeString);
            stream.Text(ref GPSLocation);
            stream.UInt32(ref Altitude);
            stream.Byte(ref UTC_Hours);
            stream.Byte(ref UTC_Minutes);
            stream.Byte(ref UTC_Seconds);
        }
        #endregion
    }
}
