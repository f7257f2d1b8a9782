/*
 * Stores a device sound curve of exactly 35 double values and converts it between three forms: a
 * plain array, the raw byte block the device uses, and a one-table DataSet. All three views read
 * and write the same private SoundCurveData instance, so a write through one view is seen by the
 * others. The byte conversion passes through unmanaged memory, so the layout declared on
 * SoundCurveData decides the byte order and size.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Data;

namespace MIREVEX.SoundProModule.Setup
{
    public class SPSoundCurve
    {
        /// <summary>
        /// The curve always holds this many points; marshaled as doubles this gives 35 × 8 = 280
        /// bytes of raw data.
        /// </summary>
        public const int DATA_ARRAY_LENGTH = 35;
        public SPSoundCurve()
        {
            // Zero marks a curve that has no database ID assigned yet.
            _DatabaseID = 0;
            _Description = "";
            _Data = new SoundCurveData();
        }

        /// <summary>The DB ID of this curve</summary>
        public int DatabaseID { get { return _DatabaseID; } set { _DatabaseID = value; } }
        /// <summary>The description of this curve</summary>
        public string Description { get { return _Description; } set { _Description = value; } }
        /// <summary>The values that describe this curve</summary>
        public double[] Values
        {
            // Returns a copy, so editing the returned array leaves the curve unchanged until the
            // array is assigned back through the setter.
            get
            {
                double[] ret = new double[DATA_ARRAY_LENGTH];
                Array.Copy(_Data.Data, 0, ret, 0, DATA_ARRAY_LENGTH);
                return ret;
            }
            set
            {
                // Any length other than 35 is rejected before anything is copied, so a failed set
                // leaves the old values intact.
                if (value.Length != DATA_ARRAY_LENGTH)
                    throw new System.Exception("Invalid array length!");
                Array.Copy(value, 0, _Data.Data, 0, DATA_ARRAY_LENGTH);
            }
        }
        /// <summary>Raw byte data</summary>
        public object RawData
        {
            get
            {
                //marshal to byte array
                byte[] ret = new byte[Marshal.SizeOf(_Data)];
                // Marshals the structure into a 280-byte unmanaged block, copies it out to a
                // managed array and frees the block.
                IntPtr thePtr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(Marshal.SizeOf(_Data));
                Marshal.StructureToPtr(_Data, thePtr, false);
                Marshal.Copy(thePtr, ret, 0, ret.Length);
                Marshal.FreeCoTaskMem(thePtr);
                return ret;
            }
            set
            {
                // Expects bytes in the same layout the getter produces, so writing back a byte
                // array read earlier restores the same 35 values.
                Array dataArr = (Array)value;
                //convert to byte array
                byte[] byteArr = new byte[dataArr.GetLength(0)];
                Array.Copy(dataArr, byteArr, dataArr.GetLength(0));
                //allocate pointer to unmanaged memory
                IntPtr theData = Marshal.AllocCoTaskMem(Marshal.SizeOf(_Data));
                //copy native format data to unmanaged memory
                Marshal.Copy(byteArr, 0, theData, byteArr.Length);
                //convert data to managed data structure
                Marshal.PtrToStructure(theData, _Data);
                //free allocated memory
                Marshal.FreeCoTaskMem(theData);
            }
        }
        /// <summary>Dataset representation of the data</summary>
        public System.Data.DataSet DSData
        {
            get
            {
                // Builds a table named SoundCurve with one row per point, with Index running from
                // 0 to 34.
                DataSet retVal = new DataSet();
                System.Data.DataTable dsTable = new DataTable("SoundCurve");
                dsTable.Columns.Add("Value", System.Type.GetType("System.Double"));
                dsTable.Columns.Add("Index", System.Type.GetType("System.Int32"));
                for (int nIndex = 0; nIndex < _Data.Data.Length; nIndex++)
                {
                    DataRow newRow = dsTable.NewRow();
                    newRow["Index"] = nIndex;
                    newRow["Value"] = Convert.ToDouble(Values[nIndex]);
                    dsTable.Rows.Add(newRow);
                }
                retVal.Tables.Add(dsTable);
                return retVal;
            }
            set
            {
                // Only the first table is read, and each row writes its Value into the slot given
                // by Index; for example, a row with Index 3 and Value 72.5 sets point 3 only.
                // Points with no row keep their old values, and an Index outside 0 to 34 throws.
                DataSet dsValues = value;
                if (dsValues.Tables.Count < 1)
                    throw new Exception("No data tables!");

                foreach (DataRow theRow in dsValues.Tables[0].Rows)
                    _Data.Data[Convert.ToInt32(theRow["Index"])] = Convert.ToDouble(theRow["Value"]);
            }
        }

        #region Structures

        /// <summary>The data, marshaled to a byte[] when transferring</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
        private class SoundCurveData
        {
            /// <summary>
            /// ByValArray with SizeConst makes the marshaler place the 35 doubles inline, which
            /// fixes the raw size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = DATA_ARRAY_LENGTH)]
            public double[] Data = new double[DATA_ARRAY_LENGTH];
        }

        #endregion
        #region Fields

        //for keeping track of DB status
        private int _DatabaseID;

        //curve description
        private string _Description;

        //data
        private SoundCurveData _Data;
        #endregion
    }
}
