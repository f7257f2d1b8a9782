/*
 * Turns stored reverberation decay data into the per-band figures used by charts and tables. For
 * each band, CalculateCurves decodes every study's 16-bit decay curve into timed points and sums
 * the curves that count. CreateAdditionalCurves then averages that sum and fits straight lines at
 * level drops of 10 to 60; when ensemble averaging is on, it puts a T60 fit curve and an ensemble
 * curve in front of the study curves. ReverbTimeSessionInfoFromCalculation runs this for every
 * band of the session's mode, while ReverbTimeSessionInfoFromDevice uses the device's stored
 * summary values instead. Both feed ReverbAverageInfo, average it and pad absent bands with
 * fillers, and T60TableStorage turns those averages into display strings.
 */
using System;
using System.Collections.Generic;

using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseDAL.DataCombiners;
using MIREVEX.BaseModule;
using MIREVEX.Localizer;

using MIREVEX.SoundProModule.Enumerations;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// ReverbUtilities
    /// </summary>
    public class ReverbUtilities
    {
        /// <summary>
        /// DEFAULT_SAMPLE_RATE
        /// </summary>
        public const int DEFAULT_SAMPLE_RATE = 256;

        /// <summary>
        /// EnsembleCurveName
        /// </summary>
        public static readonly string EnsembleCurveName;

        /// <summary>
        /// EnsembleStudyID
        /// </summary>
        public static readonly Guid EnsembleStudyID;

        /// <summary>
        /// RT60StudyID
        /// </summary>
        public static readonly Guid RT60StudyID;

        /// <summary>
        /// Single Octave filters
        /// </summary>
        private static readonly FilterIDs[] SingleFilterNames = 
		{
			FilterIDs.Hz125,
			FilterIDs.Hz250,
			FilterIDs.Hz500,
			FilterIDs.Hz1000,
			FilterIDs.Hz2000,
			FilterIDs.Hz4000,
			FilterIDs.Hz8000,
			FilterIDs.Hz16000
		};

        /// <summary>
        /// Full Octave filters
        /// </summary>
        private static readonly FilterIDs[] FullFilterNames =
		{
			FilterIDs.Hz100,
			FilterIDs.Hz125,
			FilterIDs.Hz160,
			FilterIDs.Hz200,
			FilterIDs.Hz250,
			FilterIDs.Hz315,
			FilterIDs.Hz400,
			FilterIDs.Hz500,
			FilterIDs.Hz630,
			FilterIDs.Hz800,
			FilterIDs.Hz1000,
			FilterIDs.Hz1250,
			FilterIDs.Hz1600,
			FilterIDs.Hz2000,
			FilterIDs.Hz2500,
			FilterIDs.Hz3150,
			FilterIDs.Hz4000,
			FilterIDs.Hz5000,
			FilterIDs.Hz6300,
			FilterIDs.Hz8000,
			FilterIDs.Hz10000,
			FilterIDs.Hz12500,
			FilterIDs.Hz16000,
			FilterIDs.Hz20000
		};

        /// <summary>
        /// Private constructor to prevent initialization
        /// </summary>
        private ReverbUtilities()
        { }

        #region Reverberation Time retrieval

        /// <summary>
        /// Retrieve the reverberation time data from session-based summary values.
        /// </summary>
        /// <param name="dal">The data access layer.</param>
        /// <param name="sel">The selection of the study or session to retrieve.</param>
        /// <returns>The reverberation time data.  Empty if no data for the session.</returns>
        public static List<ReverbAverageInfo> ReverbTimeSessionInfoFromDevice(SLM_DAL dal, Selection sel)
        {
            // showInUse follows isSession, so only a session request sets that flag for
            // GetReverbData.
            bool isSession = sel.IsSession;
            Guid ID = sel.ID;
            bool showInUse = isSession;

            List<ReverbData> reverbList = dal.GetReverbData(isSession, ID, showInUse);

            if (reverbList != null && reverbList.Count > 0)
            {
                List<ReverbAverageInfo> retList = new List<ReverbAverageInfo>();
                // Maps a filter name to its index in retList, so that rows for the same band merge
                // into one ReverbAverageInfo and bands keep the order in which they first appear.
                // The first row of a band also sets the band's FilterID and InUse.
                Dictionary<string, int> lookupMap = new Dictionary<string, int>();

                foreach (ReverbData summaryEntry in reverbList)
                {
                    string filterName = summaryEntry.FilterName;

                    ReverbAverageInfo reverbInfo = null;
                    if (lookupMap.ContainsKey(filterName))
                    {
                        reverbInfo = retList[lookupMap[filterName]];
                    }
                    else
                    {
                        reverbInfo = new ReverbAverageInfo(summaryEntry.FilterID, summaryEntry.InUse);
                        reverbInfo.FilterName = filterName;
                        lookupMap.Add(filterName, retList.Count);
                        retList.Add(reverbInfo);
                    }

                    int intValue = (int)summaryEntry.SummaryValue;
                    // Each row is routed by its measurement ID: ReverbTime60 rows feed the T60
                    // list and RValue rows feed the R list. Any other row is taken as the
                    // measurement level, and AddMeasureLevel keeps only the first such level per
                    // band.
                    if ((MeasurementIDs)summaryEntry.MeasurementID == MeasurementIDs.ReverbT60)
                    {
                        reverbInfo.AddToT60List(intValue);
                    }
                    else if ((MeasurementIDs)summaryEntry.MeasurementID == MeasurementIDs.ReverbRValue)
                    {
                        reverbInfo.AddToRValueList(intValue);
                    }
                    else
                    {
                        reverbInfo.AddMeasureLevel(intValue);
                    }
                }
                
                // close out the ReverbAverageInfo values. 
                foreach (ReverbAverageInfo reverbInfo in retList)
                {
                    // Averaging runs only after every row has been merged, because
                    // CalculateAverageValues reads the whole T60 and R lists of each band.
                    reverbInfo.CalculateAverageValues(isSession);
                }

                // The result lists the mode's bands in table order, with fillers for bands missing
                // before the last band that has data. This relies on reverbList delivering bands
                // in that same table order.
                return AddMissingFilterBands(dal, isSession, ID, retList);
            }

            // If we have no data just return an empty list.
            return new List<ReverbAverageInfo>();
        }

        /// <summary>
        /// Retrieve the reverberation time data from session-based data by doing the calculations here.
        /// </summary>
        /// <param name="dal">The data access layer.</param>
        /// <param name="sel">The selection of the study or session to retrieve.</param>
        /// <returns>The reverberation time data.  Empty if no data for the session.</returns>
        public static List<ReverbAverageInfo> ReverbTimeSessionInfoFromCalculation(SLM_DAL dal, MIREVEX.BaseDAL.Selection sel)
        {
            // The reverb mode chooses the band table: SingleOctave uses the eight-band list, and
            // any other mode uses the 24-band third-octave list.
            MIREVEX.SoundProModule.Enumerations.ReverbModeIDs mode = dal.GetReverbModeID(sel.IsSession, sel.ID);
            FilterIDs[] filterIDs = (mode == MIREVEX.SoundProModule.Enumerations.ReverbModeIDs.SingleOctave) ? SingleFilterNames : FullFilterNames;
            List<ReverbAverageInfo> reverbTimeSessionInfoList = new List<ReverbAverageInfo>();

            foreach (FilterIDs filterID in filterIDs)
            {
                // Only in-use studies are requested. When ensemble averaging produced them, the
                // synthetic RT60 and ensemble curves come back ahead of the study curves.
                List<ReverbCurveStorage> curveList = CalculateCurves(dal, sel.IsSession, sel.ID, filterID, true);

                ReverbAverageInfo reverbTimeFilterInfo = null;
                foreach (ReverbCurveStorage curveInfo in curveList)
                {
                    // The info is created lazily, so a band with no curves at all adds no entry
                    // here and is left for AddMissingFilterBands to fill.
                    if (reverbTimeFilterInfo == null)
                    {
                        reverbTimeFilterInfo = new ReverbAverageInfo(filterID, true);
                    }

                    // The band name is taken from real study curves only, because the synthetic
                    // curves carry their own labels as filter names. The last study curve read
                    // sets it.
                    if (curveInfo.StudyID != ReverbUtilities.RT60StudyID && curveInfo.StudyID != ReverbUtilities.EnsembleStudyID)
                    {
                        reverbTimeFilterInfo.FilterName = curveInfo.FilterName;
                    }

                    // Only the RT60 fit curve supplies figures. T60 is the time for the fitted
                    // line to fall by 60, so a slope of -40 per second gives -60 / -40 = 1.5 s,
                    // which AddToT60List stores as 150.
                    if (curveInfo.StudyID == ReverbUtilities.RT60StudyID)
                    {
                        double t60value = Double.NaN;
                        // A zero slope never reaches the division, and T60 is left as NaN.
                        if (curveInfo.Slope != 0.0)
                        {
                            t60value = -60.0 / curveInfo.Slope;
                        }

                        // The fit's level becomes the band's Txx label, so 30 gives "T30". The
                        // correlation on the curve is already squared, so the R list holds r²
                        // values.
                        reverbTimeFilterInfo.AddMeasureLevel(curveInfo.RT60Level);
                        reverbTimeFilterInfo.AddToRValueList(curveInfo.Correlation);
                        reverbTimeFilterInfo.AddToT60List(t60value);
                    }
                }

                if (reverbTimeFilterInfo != null)
                {
                    reverbTimeFilterInfo.CalculateAverageValues(sel.IsSession);
                    reverbTimeSessionInfoList.Add(reverbTimeFilterInfo);
                }
            }

            // Bands without curves are padded back in as fillers, keeping the mode's band order.
            return AddMissingFilterBands(dal, sel.IsSession, sel.ID, reverbTimeSessionInfoList);
        }

        /// <summary>
        /// If ensemble averaging is enabled
        /// </summary>
        /// <param name="dal">the data access layer</param>
        /// <param name="sessionID">the session id</param>
        /// <returns>True if ensemble is on, false otherwise</returns>
        public static bool IsEnsembleAveraging(SLM_DAL dal, Guid sessionID)
        {
            object ensembleValue = dal.GetSessionParameter(sessionID, ParameterIDs.ReverbAveragingID, 0, string.Empty);
            // A null parameter counts as off, and with it off CreateAdditionalCurves adds neither
            // the RT60 curve nor the ensemble curve.
            bool retVal = (ensembleValue != null) && (Convert.ToInt32(ensembleValue) == 2); // 2 = ON
            return retVal;
        }

        /// <summary>
        /// If at least one RT60 level is in use.  Also returns the value
        /// </summary>
        /// <param name="dal">the DAL object</param>
        /// <param name="isSession">if the ID is for a Session</param>
        /// <param name="ID">the ID</param>
        /// <param name="filterID">the primary filter ID</param>
        /// <returns>The blanking value of the session or the summary value of the study.  -1 if no T60 value</returns>
        public static int FindMeasurementValue(SLM_DAL dal, bool isSession, Guid ID, FilterIDs filterID)
        {
            bool noMeasurement = false;
            // Find the session ID - it's the ID if isSession is true
            Guid sessionID = FindSessionID(dal, isSession, ID);
            object blanking;
            if (isSession)
            {
                // For a session, the level comes straight from the session's blanking parameter.
                blanking = dal.GetSessionParameter(sessionID, ParameterIDs.ReverbThreshold, 0, string.Empty);
            }
            else
            {
                // For a study, the session parameter is read first. A value below 128 gives way to
                // the study's own stored ReverbTimeLevel for this band; a value of 128 or more is
                // kept, so the check below rejects it.
                blanking = dal.GetSessionParameter(sessionID, ParameterIDs.ReverbThreshold, 0, string.Empty);
                if ((blanking != null) && (Convert.ToByte(blanking) < 128))
                {
                    blanking = dal.GetSummaryValue(false, ID, MeasurementIDs.ReverbThreshold, filterID);
                }
            }

            // Any value of 128 or more, from either source, makes the method return -1.
            if ((blanking != null) && (Convert.ToByte(blanking) >= 128))
            {
                noMeasurement = true;
            }

            if (!noMeasurement)
            {
                // A null value passes the check, and Convert.ToInt32 turns it into 0, so callers
                // must treat 0 like -1. CreateAdditionalCurves does this by accepting only
                // positive values.
                return Convert.ToInt32(blanking);
            }

            return -1;
        }

        /// <summary>
        /// Calculates the reverberation time
        /// </summary>
        /// <param name="dal">The database</param>
        /// <param name="isSession">If the request is for a session or study</param>
        /// <param name="ID">The id (session or study) which we should calculate</param>
        /// <param name="filterID">The primary filter's ID</param>
        /// <param name="onlyShowInUseStudies">True if we only want to show the curves in use, false to show all</param>
        /// <returns>The list of reverb time curves, the sum of all curves, and the linear fit total</returns>
        public static List<ReverbCurveStorage> CalculateCurves(SLM_DAL dal, bool isSession, Guid ID, FilterIDs filterID, bool onlyShowInUseStudies)
        {
            // Each ReverbCurveData is one study's stored curve for this band; onlyShowInUseStudies
            // is passed straight to the data layer.
            List<ReverbCurveData> curveStudies = dal.GetReverbCurveData(isSession, ID, filterID, onlyShowInUseStudies);
            double[] rawSumValues = new double[0];
            List<ReverbCurveStorage> curveStorageList = new List<ReverbCurveStorage>();
            // Starts at Int32.MaxValue so the first counted study sets it. It ends as the length
            // of the shortest counted curve, which bounds how many points can be averaged across
            // all of them.
            int minPointsPerStudy = Int32.MaxValue;
            // Reassigned for each study, so the value left from the last study read is the one
            // handed to CreateAdditionalCurves.
            double sampleTime = 0.0;
            int studyCount = 0;

            // calculate the values for the studies
            foreach (ReverbCurveData curveData in curveStudies)
            {
                ReverbCurveStorage curveStorage = CreateStorage(curveData.StudyID, curveData.StudyName, curveData.InUse, curveData.FilterName);
                object samplingRateObj = curveData.SamplingFreq;
                // A missing, non-int or zero sampling rate falls back to DEFAULT_SAMPLE_RATE. This
                // gives a step of 1/256 s and keeps the division below from dividing by zero.
                if ((samplingRateObj == null) || !(samplingRateObj is int) || (int)samplingRateObj == 0)
                {
                    samplingRateObj = DEFAULT_SAMPLE_RATE;
                }
                // sample time injection
                sampleTime = 1.0 / Convert.ToDouble(samplingRateObj);
                double sampleTimeAccum = 0.0;

                // make curve values
                int[] curveValues = MakeIntegerBuffer(curveData.Curve);

                // Within a session only in-use studies count toward the average, while for a study
                // selection every curve counts. Curves that do not count are still stored for
                // display.
                if (curveData.InUse || !isSession)
                {
                    studyCount++;
                    minPointsPerStudy = Math.Min(minPointsPerStudy, curveValues.Length);

                    // if the sumValueBuffer buffer is too small, enlarge it
                    if (curveValues.Length > rawSumValues.Length)
                    {
                        // The sum buffer grows to the longest counted curve, keeping existing sums
                        // and zeroing the new tail. For example, studies of 500 and then 600
                        // points leave a 600-entry buffer whose last 100 entries hold only the
                        // second study.
                        int oldSize = rawSumValues.Length;
                        int newSize = curveValues.Length;

                        Array newSumList = Array.CreateInstance(typeof(double), newSize);
                        Array.Copy(rawSumValues, newSumList, oldSize);
                        rawSumValues = (double[])newSumList;
                        for (int x = oldSize; x < newSize; x++)
                        {
                            rawSumValues[x] = 0.0;
                        }
                    }
                }

                // Every curve, counted or not, gets its full list of points at x = j * sampleTime.
                curveStorage.Data = new List<SampledLogData>(curveValues.Length);
                for (int j = 0; j < curveValues.Length; j++)
                {
                    int value = curveValues[j];
                    // Stored values are in tenths, so a raw 500 plots as 50.0.
                    float yValue = value / 10.0f;
                    curveStorage.Data.Add(new SampledLogData(sampleTimeAccum, (double)yValue));
                    sampleTimeAccum += sampleTime; // step along the x-axis

                    // The sum, MinY and MaxY follow the same rule as studyCount, so the counted
                    // curves alone define the shared range.
                    if (curveData.InUse || !isSession)
                    {
                        // And remember to sum up the values for min/max performance
                        rawSumValues[j] += yValue;
                        curveStorage.MinY = Math.Min((double)yValue, curveStorage.MinY);
                        curveStorage.MaxY = Math.Max((double)yValue, curveStorage.MaxY);
                    }
                }

                curveStorage.MinX = 0.0;
                // MaxX is the time one step past the last point. For example, 512 points at 1/256
                // s give 2.0, although the last point sits at 511/256 s.
                curveStorage.MaxX = (sampleTimeAccum);
                curveStorageList.Add(curveStorage);
            }

            // calculate additonal items such as fit curve, etc
            if ((minPointsPerStudy > 0) && (studyCount > 0))
            {
                // Only the first minPointsPerStudy sums are used, so each averaged point includes
                // every counted study. With no counted study, or a counted curve with no points,
                // the extra curves are skipped.
                List<ReverbCurveStorage> additional = CreateAdditionalCurves(dal, isSession, ID, filterID, rawSumValues, minPointsPerStudy, studyCount, sampleTime);
                // The synthetic curves go to the front of the list, so callers see the RT60 fit
                // and the ensemble before the study curves.
                curveStorageList.InsertRange(0, additional);
            }

            return curveStorageList;
        }

        /// <summary>
        /// Find the session ID (it will either be the ID of the session or the study's parent)
        /// </summary>
        /// <param name="dal">the Data Access Layer</param>
        /// <param name="isSession">If ID represents a session</param>
        /// <param name="ID">The session ID or the study ID</param>
        /// <returns>Returns the session ID</returns>
        private static Guid FindSessionID(SLM_DAL dal, bool isSession, Guid ID)
        {
            // get the session ID
            Guid sessionID = ID;
            if (!isSession)
            {
                // For a study the parent session is looked up, because the blanking and ensemble
                // parameters are read per session.
                sessionID = dal.LoadSessionIDFromStudyID(ID);
            }

            return sessionID;
        }

        /// <summary>
        /// If only some levels are valid (have data) this method will add stubbed values.
        /// </summary>
        /// <param name="dal">The data access layer</param>
        /// <param name="isSession">If the ID is a session or a study</param>
        /// <param name="ID">The ID of the session or study</param>
        /// <param name="revList">The ReverbTimeSessionInfo list</param>
        /// <returns>The full verison of the ReverbTimeSessionInfo list</returns>
        private static List<ReverbAverageInfo> AddMissingFilterBands(SLM_DAL dal, bool isSession, Guid ID, List<ReverbAverageInfo> revList)
        {
            // Index into the band table that is shared across all entries of revList, so it only
            // moves forward; revList must be in table order.
            int currFilterNdx = 0;
            List<ReverbAverageInfo> retList = new List<ReverbAverageInfo>();
            MIREVEX.SoundProModule.Enumerations.ReverbModeIDs mode = dal.GetReverbModeID(isSession, ID);
            FilterIDs[] filterNames = (mode == MIREVEX.SoundProModule.Enumerations.ReverbModeIDs.SingleOctave) ? SingleFilterNames : FullFilterNames;

            // add missing filters
            foreach (ReverbAverageInfo revInfo in revList)
            {
                // keep looping because if there is a 16 missing, but we have 20 to 25, we will still need to add the others.
                for (; currFilterNdx < filterNames.Length; currFilterNdx++)
                {
                    FilterIDs currFilterID = filterNames[currFilterNdx];
                    // A match is kept, and the index is stepped past it by hand because break
                    // skips the loop's own increment. Any band passed over first is replaced by a
                    // Filler: with bands 125, 250, 500, 1000 and entries 250 and 1000, the result
                    // is filler 125, 250, filler 500, 1000. Bands after the last entry get no
                    // filler, and an entry whose band lies behind the index is not added.
                    if (revInfo.FilterID == currFilterID)
                    {
                        // handle the found one
                        retList.Add(revInfo);
                        currFilterNdx++;
                        break;
                    }
                    else
                    {
                        // The filler's name comes from the data layer, so padded rows still show
                        // their frequency.
                        string filterName = dal.GetFilterName(filterNames[currFilterNdx]);
                        ReverbAverageInfo filler = ReverbAverageInfo.Filler(filterNames[currFilterNdx], filterName);
                        retList.Add(filler);
                    }
                }
            }

            return retList;
        }
        #endregion

        #region Calculations

        /// <summary>
        /// Creates additional curves such as a fit, the ensemble, and T60 for DB display
        /// </summary>
        /// <param name="sumList">All studies summation</param>
        /// <param name="pointCount">The total number of points</param>
        /// <param name="studyCount">The number of studies</param>
        /// <param name="sampleTime">The amount of time between samples</param>
        /// <returns></returns>
        private static List<ReverbCurveStorage> CreateAdditionalCurves(SLM_DAL db, bool isSession, Guid ID, FilterIDs filterID, double[] sumList, int pointCount, int studyCount, double sampleTime)
        {
            List<ReverbCurveStorage> retList = new List<ReverbCurveStorage>();
            double studyCountDble = Convert.ToDouble(studyCount);

            // Level drops for the T10 to T60 fits; each array below holds one entry per drop, in
            // the same order.
            double[] types = new double[] { 10, 20, 30, 40, 50, 60 };
            double[] slope = new double[types.Length];
            double[] yIntercept = new double[types.Length];
            double[] correlation = new double[types.Length];
            int[] startIndex = new int[types.Length];

            int type;
            for (type = 0; type < types.Length; type++)
            {
                slope[type] = 0.0;
                yIntercept[type] = 0.0;
                // A correlation of -1 marks a drop the decay never reached. Real entries hold a
                // squared value, so an unreached drop cannot win the best-fit search, and if
                // chosen it keeps the RT60 curve out.
                correlation[type] = -1.0;
                startIndex[type] = 0;
            }

            // calculate ambient and average the sum
            double ambient = CalculateAmbient(sumList, pointCount, sampleTime);

            // average the data
            ambient /= studyCount;

            // After this loop sumList holds the average of the counted curves, which the fits and
            // the ensemble curve both use. The caller's array is changed in place, and entries
            // past pointCount keep raw sums.
            for (int i = 0; i < pointCount; i++)
            {
                sumList[i] /= studyCountDble;
            }

            // Calculate the T-XX values
            double lastValue = 0.0;
            double moValue;
            // type persists across samples, so each drop is fitted only once, at the first sample
            // where it is exceeded.
            type = 0;
            for (int x = 0; x < pointCount; x++)
            {
                moValue = sumList[x];
                // lastValue is set only at the first sample, so every drop is measured from the
                // curve's start, not from the previous sample.
                if (x == 0)
                {
                    // avoid type's loop
                    lastValue = moValue;
                    continue;
                }

                for (; type < types.Length; type++)
                {
                    double threshold = types[type];

                    // Drops are checked in rising order, so once the current drop is too small,
                    // the larger ones are too. For example, a start of 90.0 and a sample 50 at
                    // 79.0 give a drop of 11, which exceeds 10 and fits T10 over samples 0 to 50,
                    // then stops at 20.
                    if (lastValue - moValue <= threshold)
                    {
                        break;
                    }

                    double localSlope = 0.0;
                    double localYIntercept = 0.0;
                    // The fit always starts at sample 0 and covers x + 1 points, so each larger
                    // drop fits a longer stretch of the decay.
                    double localCorrelation = CalculateFitInfo(sumList, (x + 1), ref localSlope, ref localYIntercept, sampleTime);

                    startIndex[type] = x;
                    slope[type] = localSlope;
                    yIntercept[type] = localYIntercept;
                    // r is squared here, so the best-fit comparison and the stored curve
                    // correlation both use r².
                    correlation[type] = localCorrelation * localCorrelation;
                }
            }

            /////////////////////////////////////////
            // find the best fit + T-XX
            /////////////////////////////////////////
            // use the measurment value from the database to find the x index
            int meximumIndex = 0; // T10
            // A positive level that matches one of the drops selects that fit. A result of 0, -1,
            // or a level not in the table falls back to the best fit.
            int measurementValue = FindMeasurementValue(db, isSession, ID, filterID);
            double measurementValueDbl = (double)measurementValue;
            bool useBestFit = true;

            if (measurementValue > 0)
            {
                for (int x = 0; x < types.Length; x++)
                {
                    if (types[x] == measurementValueDbl)
                    {
                        meximumIndex = x;
                        useBestFit = false;
                        break;
                    }
                }
            }

            // select the values for the maximum level
            double selectedSlope = slope[meximumIndex];
            double selectedYIntercept = yIntercept[meximumIndex];
            double selectedCorrelation = correlation[meximumIndex];
            int selectedLevel = (int)types[meximumIndex];

            if (useBestFit)
            {
                for (int x = 1; x < types.Length; x++)
                {
                    // The search starts from T10 and moves only on a strictly larger r², so ties
                    // keep the smaller drop.
                    if (correlation[x] > selectedCorrelation)
                    {
                        selectedSlope = slope[x];
                        selectedYIntercept = yIntercept[x];
                        selectedCorrelation = correlation[x];
                        selectedLevel = (int)types[x];
                    }
                }
            }

            // find the session ID
            Guid sessionID = FindSessionID(db, isSession, ID);

            // Both extra curves depend on ensemble averaging. With it off the list stays empty,
            // and ReverbTimeSessionInfoFromCalculation finds no T60 for the band.
            bool doEnsemble = ReverbUtilities.IsEnsembleAveraging(db, sessionID);
            if (doEnsemble)
            {
                // Only add the rt60 curve if it is correlated.
                if (selectedCorrelation >= 0.0)
                {
                    // Skipped when the chosen fit still holds -1, meaning its drop was never
                    // reached.
                    retList.Add(ReverbUtilities.CreateRT60FitCurve(pointCount, selectedSlope, selectedYIntercept, selectedCorrelation, selectedLevel, sampleTime));
                }

                // The ensemble curve is added only for session selections.
                if (isSession)
                {
                    ReverbCurveStorage ensemble = ReverbUtilities.AddEnsembleCurve(sumList, pointCount, sampleTime);
                    // An ensemble with no points is left out.
                    if (ensemble.Data != null && ensemble.Data.Count > 0)
                    {
                        retList.Add(ensemble);
                    }
                }
            }


            return retList;
        }

        /// <summary>
        /// Calculates the ambient level
        /// </summary>
        /// <param name="sumList">The linear sum of all the y values from the curve</param>
        /// <param name="pointCount">The number of points in the list</param>
        /// <param name="sampleTime">The amount of time between samples</param>
        /// <returns>The average ambient value</returns>
        private static double CalculateAmbient(double[] sumList, int pointCount, double sampleTime)
        {
            // Averages the last half second of samples. At the default 1/256 s step, pps is 256,
            // so the last 128 points are averaged.
            double pps = 1.0 / sampleTime;
            int ambientPoints = Convert.ToInt32(pps * 0.5);
            int ambientStartIndex = pointCount - ambientPoints;

            // make sure we don't go off the array
            if (ambientPoints > pointCount)
            {
                // A curve shorter than half a second is averaged over all of its points.
                ambientPoints = pointCount; // use the entire array
                ambientStartIndex = 0;
            }

            double ambient = 0.0;
            for (int x = ambientStartIndex; x < pointCount; x++)
            {
                ambient += sumList[x];
            }

            // average the ambient if we have more than one point
            if (ambientPoints > 1)
            {
                // A single point is its own average and needs no division.
                ambient /= Convert.ToDouble(ambientPoints);
            }

            return ambient;
        }

        /// <summary>
        /// Creates a basic ReverbCurveStorage object to be filled in with data later
        /// </summary>
        /// <param name="studyID">The study ID</param>
        /// <param name="studyName">the study name</param>
        /// <param name="inUse">if the study is in use</param>
        /// <returns>The basic ReverbCurveStorage object.  All values are filled in except Data which is set to undefined for the calling function to populate</returns>
        private static ReverbCurveStorage CreateStorage(Guid studyID, string studyName, bool inUse, string filterName)
        {
            // Data stays null until the caller fills it; the other fields are left as
            // ReverbCurveStorage sets them.
            ReverbCurveStorage storage = new ReverbCurveStorage();
            storage.StudyID = studyID;
            storage.StudyName = studyName;
            storage.InUse = inUse;
            storage.FilterName = filterName;
            storage.Data = null;

            return storage;
        }

        /// <summary>
        /// Figure out the sum values for all in use curves
        /// </summary>
        /// <param name="sumList">The sum values for all the in use (or all if not session based) curves</param>
        /// <param name="maxPoints">The max points needed to make a proper display.  Should be the longest study with in use</param>
        /// <param name="sampleTime">The ammount of time between samples</param>
        /// <returns>The ReverbCurveStorage with the values based on the in use curves</returns>
        private static ReverbCurveStorage AddEnsembleCurve(double[] sumList, int maxPoints, double sampleTime)
        {
            // The ensemble uses EnsembleStudyID, and its translated name serves as both study and
            // filter name, so ReverbTimeSessionInfoFromCalculation can tell it from real studies.
            ReverbCurveStorage storage = ReverbUtilities.CreateStorage(ReverbUtilities.EnsembleStudyID, ReverbUtilities.EnsembleCurveName, true, ReverbUtilities.EnsembleCurveName);

            double localSampleTime = 0.0;

            storage.Data = new List<SampledLogData>(maxPoints);

            // make a curve based on the summation of all data
            for (int i = 0; i < maxPoints; i++)
            {
                // sumList must already be averaged and hold at least maxPoints entries; x advances
                // by sampleTime from 0.
                storage.Data.Add(new SampledLogData(localSampleTime, sumList[i]));
                localSampleTime += sampleTime;
            }


            return storage;
        }

        /// <summary>
        /// 2nd level output from FindBestFit.  Retrives the slope, yintercept, and correlation values
        /// </summary>
        /// <param name="sumList">The linear sum (and averaged possibly) of all curves</param>
        /// <param name="points">The number of points to calculate</param>
        /// <param name="m">The slope</param>
        /// <param name="b">The Y-intercept</param>
        /// <param name="sampleTime">The time between samples</param>
        /// <returns>The correlation value</returns>
        private static double CalculateFitInfo(double[] sumList, int points, ref double m, ref double b, double sampleTime)
        {
            // Ordinary least squares with x = j * sampleTime. The slope is m = (nΣxy − ΣxΣy) /
            // (nΣx² − (Σx)²), the intercept is b = (Σy − mΣx) / n, and the returned Pearson r uses
            // the same numerator. The only caller passes at least two points, so the x spread is
            // not zero.
            double n = Convert.ToDouble(points);
            double sumXValues = 0.0;
            double sumYValues = 0.0;
            double sumXYProduct = 0.0;
            double sumXsquared = 0.0;
            double sumYsquared = 0.0;
            double sampleTimeAccum = 0.0;

            //summation
            for (int j = 0; j < points; j++)
            {
                double yValue = sumList[j];
                sumXValues = sumXValues + sampleTimeAccum;
                sumYValues = sumYValues + yValue;
                sumXYProduct = sumXYProduct + (sampleTimeAccum * yValue);
                sumXsquared = sumXsquared + (sampleTimeAccum * sampleTimeAccum);
                sumYsquared = sumYsquared + (yValue * yValue);
                sampleTimeAccum = sampleTimeAccum + sampleTime;
            }

            // calculate slope and y-intercept
            double sumXsquared2 = sumXValues * sumXValues;
            double sumYsquared2 = sumYValues * sumYValues;
            // Example: the two points 90.0 at 0 and 80.0 at 1/256 s give m = -2560 per second, b =
            // 90 and r = -1.
            m = (n * sumXYProduct - sumXValues * sumYValues) / (n * sumXsquared - sumXsquared2);   // Slope
            b = ((sumYValues - (m * sumXValues)) / n); // y-intercept

            // the correlation is the hard one
            double tRValue = ((n * sumXYProduct) - (sumXValues * sumYValues)) / Math.Sqrt(((n * sumXsquared) - sumXsquared2) * ((n * sumYsquared) - sumYsquared2));

            // The sign of r follows the slope, so a falling decay gives a negative r, which
            // CreateAdditionalCurves squares.
            return tRValue;
        }


        /// <summary>
        /// Creates the T60 fit curve which is really just a straight line
        /// </summary>
        /// <param name="maxPoints">The total number of points</param>
        /// <param name="m">The slope value</param>
        /// <param name="b">the Y-intercept value</param>
        /// <param name="corr">The correlation</param>
        /// <returns>The curve</returns>
        private static ReverbCurveStorage CreateRT60FitCurve(int maxPoints, double m, double b, double corr, int level, double sampleTime)
        {
            // The label names the chosen drop, so a fit at 20 gives "T60 (20)"; the label also
            // serves as the filter name.
            string rt60Label = String.Format("T60 ({0})", level);

            ReverbCurveStorage storage = ReverbUtilities.CreateStorage(ReverbUtilities.RT60StudyID, rt60Label, true, rt60Label);

            // Slope, intercept, level and r² are kept on the curve, because
            // ReverbTimeSessionInfoFromCalculation reads them back rather than the points.
            storage.Slope = m;
            storage.Yintercept = b;
            storage.RT60Level = level;
            storage.Correlation = corr;

            double localSampleTime = 0.0;

            storage.Data = new List<SampledLogData>(maxPoints);
            for (int i = 0; i < maxPoints; i++)
            {
                // The line is drawn over the same maxPoints as the averaged data, so it can extend
                // past the stretch that was fitted.
                double tempYValue = m * localSampleTime + b;
                storage.Data.Add(new SampledLogData(localSampleTime, tempYValue));
                localSampleTime += sampleTime;
            }

            return storage;
        }

        /// <summary>
        /// Converts a byte buffer into an integer buffer.  The SP-L&VA logger stores the curves as 16-bit values
        /// </summary>
        /// <param name="oldBuffer">the original buffer from the database</param>
        /// <returns>The converted buffer</returns>
        private static int[] MakeIntegerBuffer(byte[] oldBuffer)
        {
            // Each pair of bytes is one value, high byte first; an odd final byte is ignored.
            int newSize = oldBuffer.Length / 2;
            int[] newBuffer = new int[newSize];
            for (int j = 0; j < newSize; j++)
            {
                byte oneByte = oldBuffer[j * 2];
                byte twoByte = oldBuffer[(j * 2) + 1];

                // The cast to short makes the value signed: 0x01, 0xF4 gives 500, and 0xFF, 0x38
                // gives -200.
                newBuffer[j] = (short)((oneByte << 8) | twoByte);
            }

            return newBuffer;
        }
        #endregion

        /// <summary>
        /// Static Constructor
        /// </summary>
        static ReverbUtilities()
        {
            // The static constructor runs before first use, so the translated name and both
            // constant IDs are set before any curve is built.
            ReverbUtilities.EnsembleCurveName = MIREVEXLocalizer.TranslateString("Ensemble");
            // These IDs mark the synthetic ensemble and RT60 fit curves, and
            // ReverbTimeSessionInfoFromCalculation compares study IDs against them to skip or pick
            // those curves.
            ReverbUtilities.EnsembleStudyID = new Guid(-1, 0, 0, new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 });
            ReverbUtilities.RT60StudyID = new Guid(-2, 0, 0, new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 });
        }
    }

    /// <summary>
    /// ReverbAverageInfo
    /// </summary>
    public class ReverbAverageInfo
    {
        /// <summary>
        /// InvalidT60Value
        /// </summary>
        private static readonly int InvalidT60Value = 0x8000;

        /// <summary>
        /// InvalidRValue
        /// </summary>
        private static readonly int InvalidRValue = -0x8000;

        /// <summary>
        /// T60_ScaleFactor
        /// </summary>
        private static readonly double T60_ScaleFactor = 100.0;

        /// <summary>
        /// RValue_ScaleFactor
        /// </summary>
        private static readonly double RValue_ScaleFactor = 1000.0;

        /// <summary>
        /// _t60List
        /// </summary>
        private List<int> _t60List = new List<int>();

        /// <summary>
        /// _rValueList
        /// </summary>
        private List<int> _rValueList = new List<int>();

        /// <summary>
        /// _aveT60
        /// </summary>
        private double _aveT60;

        /// <summary>
        /// _aveRValue
        /// </summary>
        private double _aveRValue;

        /// <summary>
        /// _txxLevel
        /// </summary>
        private string _txxLevel;

        /// <summary>
        /// _filterID
        /// </summary>
        private FilterIDs _filterID = FilterIDs.OFF;

        /// <summary>
        /// _frequencyName
        /// </summary>
        private string _frequencyName = String.Empty;


        /// <summary>
        /// _inUse
        /// </summary>
        private bool _inUse = true;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filterID"></param>
        /// <param name="inUse"></param>
        public ReverbAverageInfo(FilterIDs filterID, bool inUse)
        {
            // The lists start empty, and the averages and Txx label stay unset until the Add
            // methods and CalculateAverageValues run.
            _filterID = filterID;
            _inUse = inUse;
        }

        /// <summary>
        /// Filler
        /// </summary>
        /// <param name="filterID"></param>
        /// <param name="frequencyName"></param>
        /// <returns></returns>
        public static ReverbAverageInfo Filler(FilterIDs filterID, string frequencyName)
        {
            // A filler is marked not in use and given AveFillValue and Txx_Fill, which
            // T60TableStorage shows as N/A cells rather than invalid ones.
            ReverbAverageInfo retVal = new ReverbAverageInfo(filterID, false);
            retVal.FilterName = frequencyName;
            retVal._aveT60 = T60TableStorage.AveFillValue;
            retVal._aveRValue = T60TableStorage.AveFillValue;
            retVal._txxLevel = T60TableStorage.Txx_Fill;
            return retVal;
        }

        /// <summary>
        /// AreValid
        /// </summary>
        /// <param name="rValue"></param>
        /// <param name="t60"></param>
        /// <returns></returns>
        private static bool AreValid(int rValue, int t60)
        {
            // A pair counts only when neither value equals its invalid marker.
            return (rValue != ReverbAverageInfo.InvalidRValue) && (t60 != ReverbAverageInfo.InvalidT60Value);
        }

        /// <summary>
        /// IsValidRValue
        /// </summary>
        /// <param name="rValue"></param>
        /// <returns></returns>
        private static bool IsValidRValue(int rValue)
        {
            return (rValue != ReverbAverageInfo.InvalidRValue);
        }

        /// <summary>
        /// IsValidT60Value
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static bool IsValidT60Value(int val)
        {
            return (val != ReverbAverageInfo.InvalidT60Value);
        }

        /// <summary>
        /// FilterID
        /// </summary>
        public FilterIDs FilterID
        {
            get { return _filterID; }
        }

        /// <summary>
        /// FilterName
        /// </summary>
        public string FilterName
        {
            get { return _frequencyName; }
            set { _frequencyName = value; }
        }

        /// <summary>
        /// GetStringList
        /// </summary>
        /// <param name="isSession"></param>
        /// <returns></returns>
        public T60TableStorage GetStringList(bool isSession)
        {
            T60TableStorage ret;

            if (isSession)
            {
                ret = new T60TableStorage(isSession, _frequencyName, _aveT60, _aveRValue);
            }
            else
            {
                ret = new T60TableStorage(isSession, _frequencyName, _aveT60, _aveRValue, _txxLevel, _inUse);
            }

            return ret;
        }

        /// <summary>
        /// AddToRValueList
        /// </summary>
        /// <param name="intValue"></param>
        public void AddToRValueList(int intValue)
        {
            // Integers are stored as given, so they must already be in thousandths, the scale the
            // double overload produces and CalculateAverageValues divides by.
            _rValueList.Add(intValue);
        }


        /// <summary>
        /// AddToRValueList
        /// </summary>
        /// <param name="dValue"></param>
        public void AddToRValueList(double dValue)
        {
            // Doubles are scaled and rounded, so 0.9734 becomes 973.
            _rValueList.Add(Convert.ToInt32(Math.Round(dValue * ReverbAverageInfo.RValue_ScaleFactor)));
        }

        /// <summary>
        /// AddToT60List
        /// </summary>
        /// <param name="intValue"></param>
        public void AddToT60List(int intValue)
        {
            // Integers are stored as given, so they must already be in hundredths, matching the
            // double overload and the division in CalculateAverageValues.
            _t60List.Add(intValue);
        }

        /// <summary>
        /// AddToT60List
        /// </summary>
        /// <param name="dValue"></param>
        public void AddToT60List(double dValue)
        {
            // Seconds are stored in hundredths, so 1.234 becomes 123.
            _t60List.Add(Convert.ToInt32(Math.Round(dValue * ReverbAverageInfo.T60_ScaleFactor)));
        }

        /// <summary>
        /// AddMeasureLevel
        /// </summary>
        /// <param name="intValue"></param>
        public void AddMeasureLevel(int intValue)
        {
            // Only the first level is kept, and later calls for the same band are ignored; a first
            // value of 30 gives "T30".
            if (_txxLevel == null)
            {
                _txxLevel = "T" + intValue;
            }
        }

        /// <summary>
        /// CalculateAverageValues
        /// </summary>
        /// <param name="isSession"></param>
        public void CalculateAverageValues(bool isSession)
        {
            // For a session, T60 and R entries are paired by index, and only pairs in which both
            // values are valid are averaged.
            if (isSession)
            {
                _aveRValue = 0.0;
                _aveT60 = 0.0;
                int count = 0;

                // superwide, but also trying to side-step issues of 
                // bad data if lists are not the same size.
                int minCount = Math.Min(_rValueList.Count, _t60List.Count);
                for (int j = 0; j < minCount; j++)
                {
                    int rValue = _rValueList[j];
                    int t60 = _t60List[j];
                    if (ReverbAverageInfo.AreValid(rValue, t60))
                    {
                        count++;
                        _aveRValue += Convert.ToDouble(rValue) / ReverbAverageInfo.RValue_ScaleFactor;
                        _aveT60 += Convert.ToDouble(t60) / ReverbAverageInfo.T60_ScaleFactor;
                    }
                }

                // No valid pair gives NaN, which T60TableStorage shows as invalid, and a single
                // pair needs no division. For example, T60 values [150, 170] and R values [980,
                // 960] give 1.60 and 0.970.
                if (count == 0)
                {
                    _aveRValue = Double.NaN;
                    _aveT60 = Double.NaN;
                }
                else if (count > 1)
                {
                    _aveRValue /= count;
                    _aveT60 /= count;
                }
            }
            else
            {
                // For a study only the first entry of each list is used; an empty list counts as
                // invalid, and each value is checked on its own.
                int rValue = (_rValueList.Count > 0) ? _rValueList[0] : ReverbAverageInfo.InvalidRValue;
                int t60 = (_t60List.Count > 0) ? _t60List[0] : ReverbAverageInfo.InvalidT60Value;

                _aveRValue = ReverbAverageInfo.IsValidRValue(rValue) ? Convert.ToDouble(rValue) / ReverbAverageInfo.RValue_ScaleFactor : Double.NaN;
                _aveT60 = ReverbAverageInfo.IsValidT60Value(t60) ? Convert.ToDouble(t60) / ReverbAverageInfo.T60_ScaleFactor : Double.NaN;
            }
        }
    }

    /// <summary>
    /// T60TableStorage
    /// </summary>
    public class T60TableStorage
    {
        /// <summary>
        /// AveFillValue
        /// </summary>
        public static readonly double AveFillValue = -1.0;

        /// <summary>
        /// Txx_Fill
        /// </summary>
        public static readonly string Txx_Fill = "---";

        /// <summary>
        /// RValue_Format
        /// </summary>
        private static readonly string RValue_Format = "0.000";

        /// <summary>
        /// RValue_Invalid
        /// </summary>
        private static readonly string RValue_Invalid = "-.---";

        /// <summary>
        /// RValue_FillString
        /// </summary>
        private static readonly string RValue_FillString = MIREVEXLocalizer.TranslateString("N/A");

        /// <summary>
        /// Txx_FillString
        /// </summary>
        private static readonly string Txx_FillString = MIREVEXLocalizer.TranslateString("N/A");

        /// <summary>
        /// T60_Invalid
        /// </summary>
        private static readonly string T60_Invalid = "--.--";

        /// <summary>
        /// T60_FillString
        /// </summary>
        private static readonly string T60_FillString = MIREVEXLocalizer.TranslateString("N/A");

        /// <summary>
        /// T60_Format
        /// </summary>
        private static readonly string T60_Format = "#0.00";

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="isSession"></param>
        /// <param name="frequencyName"></param>
        /// <param name="aveT60"></param>
        /// <param name="aveRValue"></param>
        public T60TableStorage(bool isSession, string frequencyName, double aveT60, double aveRValue) : this(isSession, frequencyName, aveT60, aveRValue, String.Empty, false) { }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="isSession"></param>
        /// <param name="frequencyName"></param>
        /// <param name="aveT60"></param>
        /// <param name="aveRValue"></param>
        /// <param name="txxLevel"></param>
        /// <param name="inUse"></param>
        public T60TableStorage(bool isSession, string frequencyName, double aveT60, double aveRValue, string txxLevel, bool inUse)
        {
            // InUse is turned into a translated Yes or No.
            string inUseString = inUse ?
                MIREVEXLocalizer.TranslateString("Yes") : MIREVEXLocalizer.TranslateString("No");

            // A null Txx shows the translated "T60", and the Txx_Fill marker from a filler shows
            // N/A. Any other label, such as "T30", is shown as it is.
            string txxString = (txxLevel != null) ? ((txxLevel.Equals(T60TableStorage.Txx_Fill)) ? T60TableStorage.Txx_FillString : txxLevel) : MIREVEXLocalizer.TranslateString("T60");
            string hzString = (" " + MIREVEXLocalizer.TranslateString("Hz"));

            // assume the is in use is no in  the layout because it doesn't matter.
            string t60Str;
            string rsqrStr;

            // In a session row a NaN in either value marks both columns invalid, since both come
            // from the same valid pairs. A study row checks each value on its own.
            if (isSession)
            {
                T60Valid = RValueValid = AreValid(aveRValue, aveT60);
                // A value equal to AveFillValue, -1.0, is treated as a filler and shows N/A rather
                // than a number.
                T60Filled = (aveT60 == T60TableStorage.AveFillValue);
                RValueFilled = (aveRValue == T60TableStorage.AveFillValue);

                // Valid values are formatted as "#0.00" and "0.000", so 1.6 gives "1.60" and 0.97
                // gives "0.970"; invalid values show dashes.
                t60Str = T60Valid ? (!T60Filled) ? aveT60.ToString(T60TableStorage.T60_Format) : T60TableStorage.T60_FillString : T60TableStorage.T60_Invalid;
                rsqrStr = RValueValid ? (!RValueFilled) ? aveRValue.ToString(T60TableStorage.RValue_Format) : T60TableStorage.RValue_FillString : T60TableStorage.RValue_Invalid;
            }
            else
            {
                T60Valid = IsValidValue(aveT60);
                T60Filled = (aveT60 == T60TableStorage.AveFillValue);
                RValueValid = IsValidValue(aveRValue);
                RValueFilled = (aveRValue == T60TableStorage.AveFillValue);

                t60Str = T60Valid ? (!T60Filled) ? aveT60.ToString(T60TableStorage.T60_Format) : T60TableStorage.T60_FillString : T60TableStorage.T60_Invalid;
                rsqrStr = RValueValid ? (!RValueFilled) ? aveRValue.ToString(T60TableStorage.RValue_Format) : T60TableStorage.RValue_FillString : T60TableStorage.RValue_Invalid;
            }

            // The raw values and the in-use flag are kept next to their display strings, so
            // consumers can use either form.
            FrequencyName = frequencyName + hzString;
            T60 = t60Str;
            T60Value = aveT60;
            RSquared = rsqrStr;
            RSquaredValue = aveRValue;
            Txx = txxString;
            InUse = inUseString;
            InUseValue = inUse;
        }

        /// <summary>
        /// IsValidValue
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static bool IsValidValue(double val)
        {
            return !Double.IsNaN(val);
        }

        /// <summary>
        /// AreValid
        /// </summary>
        /// <param name="rValue"></param>
        /// <param name="t60"></param>
        /// <returns></returns>
        private static bool AreValid(double rValue, double t60)
        {
            return !Double.IsNaN(rValue) && !Double.IsNaN(t60);
        }

        /// <summary>
        /// FrequencyName
        /// </summary>
        public string FrequencyName { get; set; }

        /// <summary>
        /// T60Valid
        /// </summary>
        public bool T60Valid { get; set; }

        /// <summary>
        /// T60Filled
        /// </summary>
        public bool T60Filled { get; set; }

        /// <summary>
        /// T60Value
        /// </summary>
        public double T60Value { get; set; }

        /// <summary>
        /// T60
        /// </summary>
        public string T60 { get; set; }

        /// <summary>
        /// RValueValid
        /// </summary>
        public bool RValueValid { get; set; }

        /// <summary>
        /// RValueFilled
        /// </summary>
        public bool RValueFilled { get; set; }

        /// <summary>
        /// RSquaredValue
        /// </summary>
        public double RSquaredValue { get; set; }

        /// <summary>
        /// RSquared
        /// </summary>
        public string RSquared { get; set; }

        /// <summary>
        /// Txx
        /// </summary>
        public string Txx { get; set; }

        /// <summary>
        /// InUseValue
        /// </summary>
        public bool InUseValue { get; set; }

        /// <summary>
        /// InUse
        /// </summary>
        public string InUse { get; set; }
    }
}
