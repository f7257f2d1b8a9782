/*
 * Defines a contract for testing and combining data passed as an object array, an abstract base
 * that gives default behavior for it, and an attribute that tags classes with a device model and a
 * combine flag. Derived classes supply the device family, the log-rate and tick multipliers and
 * the summary combining step.
 */
using System;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;



namespace MIREVEX.Combine
{
	/// <summary>
	/// Interface to require the CombineData function of an object.
	/// </summary>
	public interface ICombinableData
	{
		bool CombinableDataRule(object[] objAr);
		void CombineData(object[] objAr);
	}

	public abstract class CombineBase : ICombinableData
	{

		protected abstract MIREVEX.BaseDAL.Enumerations.DeviceFamily Family  {get;}
		protected abstract int LogRateMultiplier {get;}
		protected abstract int TickMultiplier {get;}

		protected abstract void CombineSummary(int srcStudyID, int destStudyID, int destSessionID);


		public CombineBase()
		{
		}

		private void CopyAccumulators(int srcStudyID, int destSessionID)
		{
		}


		/// <summary>
		/// Maps a database null to -1 and converts anything else with Convert.ToInt32, so a missing
		/// meter stays distinct from meter 0; for example, DBNull.Value gives -1 and a boxed 3
		/// gives 3.
		/// </summary>
		protected int GetMeterNumber(object meter)
		{
			int num = 0;		

			if(meter == DBNull.Value)
			{
				num = -1;
			}
			else
			{
				num = Convert.ToInt32(meter);
			}
			
			return num;
		}

		#region ICombinableData Members

		/// <summary>
		/// By default every input is rejected; derived classes override this to accept data.
		/// </summary>
		public virtual bool CombinableDataRule(object[] objAr)
		{
			return false;
		}
		public virtual void CombineData(object[] objAr)
		{
			int tickDivisor = this.TickMultiplier;
			int logDivisor  = this.LogRateMultiplier;

			
		}

		#endregion
	}
	/// <summary>
	/// Attribute class to define the data combining rules for a particular device.
	/// </summary>
	[AttributeUsage(
	AttributeTargets.Class,
	Inherited = true,
	AllowMultiple = true)]
	public sealed class CombinableDataAttribute : Attribute
	{
		private DeviceModelTypes m_Model;
		private bool m_CanCombineData;

		/// <summary>
		/// Each instance pairs one device model with whether it can combine; AllowMultiple lets one
		/// class list several models.
		/// </summary>
		public CombinableDataAttribute(DeviceModelTypes Model, bool CanCombine)
		{
			this.m_Model = Model;
			this.m_CanCombineData = CanCombine;
		}

		public DeviceModelTypes Model
		{
			get
			{
				return m_Model;
			}
		}

		public bool CanCombineData
		{
			get
			{
				return m_CanCombineData;
			}
		}
	}
}
