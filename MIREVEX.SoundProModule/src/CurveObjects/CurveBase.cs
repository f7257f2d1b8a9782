/*
 * Holds an ordered list of rating curves, a list of limit curves and one measured band-level
 * array, and rates the measurement against the curves. Subclasses add their curves in the
 * constructor, set UserDataStartIndex so measured values line up with curve points, and override
 * the virtual properties for filters, plot range, compliance and limit curves. Callers must set
 * UserData, and EvalCurve if wanted, before calling FindCurve or reading LimitCurves, because
 * these read the shared fields directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIREVEX.SoundProModule.CurveObjects
{
    public abstract class CurveBase
    {
        protected List<Curve> _curves;
        protected List<LimitCurve> _limitCurves;

        protected double[] _userData;
        protected int _userDataStartIndex;
        protected bool _forceTangency;
        /// <summary>
        /// A value of -1 selects search mode in FindCurve. Any other value is a fixed index into
        /// _curves, which the EvalCurve setter keeps in range.
        /// </summary>
        protected int _evalCurveIndex;

        public CurveBase()
        {
            _curves = new List<Curve>();
            _limitCurves = new List<LimitCurve>();
            _userData = new double[0];
            _userDataStartIndex = 0;
            _forceTangency = false;
            _evalCurveIndex = -1;
        }

        public void AddCurve(Curve cv)
        {
            _curves.Add(cv);
        }

        public void AddCurve(string name, double[] values)
        {
            _curves.Add(new Curve(name, values));
        }

        public void AddCurve(string name, double[] values, bool show)
        {
            _curves.Add(new Curve(name, values, show));
        }

        public void AddCurve(string name, double[] values, bool show, object tag)
        {
            _curves.Add(new Curve(name, values, show, tag));
        }

        public void AddLimitCurve(string name, double[] values, int offset)
        {
            _limitCurves.Add(new LimitCurve(name, values, offset));
        }

        /// <summary>
        /// Finds and returns the first curve with corresponding data points that are at least as high as the userData.
        /// </summary>
        /// <returns></returns>
        public virtual Curve FindCurve()
        {
            // Search mode tries the curves in list order and returns the first one that lies on or
            // above every measured point. If the curves are added from lowest to highest, this
            // gives the lowest fitting rating. An empty list, or data above every curve, gives
            // null.
            if (_evalCurveIndex == -1)
            {
                for (int cvIndex = 0; cvIndex < _curves.Count; cvIndex++)
                {
                    Curve tmpCurve = _curves[cvIndex];
                    // Too few measured values after the start index ends the whole search with
                    // null at once, without trying any later curve.
                    if (_userData.Length - _userDataStartIndex < tmpCurve.Values.Length)
                    {
                        // curve and user data counts don't match
                        return null;
                    }

                    bool exceedsCurve = false;
                    for (int pointIndex = 0; pointIndex < tmpCurve.Values.Length && !exceedsCurve; pointIndex++)
                    {
                        // A value equal to the curve point still fits. Only a strictly higher
                        // value rejects the curve.
                        if (_userData[pointIndex + _userDataStartIndex] > tmpCurve.Values[pointIndex])
                        {
                            exceedsCurve = true;
                        }
                    }

                    if (!exceedsCurve)
                    {
                        return tmpCurve;
                    }
                }
            }
            else
            {
                // Fixed mode checks only the chosen curve. When any point exceeds it, the result
                // is null rather than another curve.
                Curve tmpCurve = _curves[_evalCurveIndex];
                // Make sure the arrays are the same size before comparing data.
                if (_userData.Length - _userDataStartIndex < tmpCurve.Values.Length)
                {
                    // curve and user data counts don't match
                    return null;
                }

                for (int pointIndex = 0; pointIndex < tmpCurve.Values.Length; pointIndex++)
                {
                    if (_userData[pointIndex + _userDataStartIndex] > tmpCurve.Values[pointIndex])
                    {
                        return null;
                    }
                }

                return tmpCurve;
            }

            // nothing found
            return null;
        }

        public virtual string[] GetNoncomplianceResults()
        {
            return new string[0];
        }

        public Curve[] Curves
        {
            // ToArray builds a new array on each call, so changes to it do not alter the list,
            // although the Curve objects themselves are shared.
            get { return _curves.ToArray(); }
        }

        public virtual double IdealMinimum
        {
            get { return 0; }
        }

        public virtual double IdealMaximum
        {
            get { return 100; }
        }

        public virtual double[] Filters
        {
            get { return new double[0]; }
        }

        public virtual bool[] FilterMasks
        {
            get { return new bool[0]; }
        }

        public virtual double[] UserData
        {
            get { return _userData; }
            // Stores the given array reference with no length check. FindCurve checks the length
            // against each curve it compares.
            set { _userData = value; }
        }

        /// <summary>
        /// Gets or sets the Index of the curve that the Eval Data will be plotted on.
        /// A value of -1 will find the lowest curve that the data falls on or under.
        /// </summary>
        public int EvalCurve
        {
            get { return _evalCurveIndex; }
            set
            {
                // Out-of-range values are ignored and the old index is kept. The upper bound is
                // the curve count at the time of setting, so set this only after the curves are
                // added.
                if (value >= -1 && value < _curves.Count)
                {
                    _evalCurveIndex = value;
                }
            }
        }

        /// <summary>
        /// The starting index in the UserData array to
        /// start mapping user data to the filter data.
        /// </summary>
        public int UserDataStartIndex
        {
            get { return _userDataStartIndex; }
            set { _userDataStartIndex = value; }
        }

        public virtual bool CanForceTangency
        {
            get { return false; }
        }

        public bool ForceTangency
        {
            get{return _forceTangency;}
            set 
            {
                // The base CanForceTangency is false, so the flag stays false unless a subclass
                // allows it.
                if (CanForceTangency)
                {
                    _forceTangency = value;
                }
            }
        }

        public virtual bool ComplianceValid { get { return false; } }

        public virtual bool DrawLinesAsCurve { get { return false; } }

        public virtual bool HasLimitCurves { get { return false; } }
        /// <summary>
        /// Returns a copy of whatever AddLimitCurve has put into the list.
        /// </summary>
        public virtual LimitCurve[] LimitCurves { get { return _limitCurves.ToArray(); } }
    }
}
