/*
 * A DynamicDataDisplay plotter element that keeps a list of horizontal data ranges and draws each
 * as a full-height band in the plot area. A drag is tracked with StartNewRange, UpdateCurrentRange
 * and AddCurrentRange; that in-progress range either adds to the stored ranges or cuts from them,
 * depending on its IsRemoving flag. Drawing and the Ranges getter both merge copies of the stored
 * ranges with the in-progress one, so the preview matches the result before it is committed.
 * Redrawing happens only while attached, and the viewport's PropertyChanged event triggers it
 * again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay;
using MIREVEX.CommonClasses;

namespace MIREVEX.BaseModule
{
    public class SelectionRectangle : Shape, IPlotterElement
    {
        private const double TYPICAL_OPACITY = 0.44;
        private List<SelectionRange> _ranges = new List<SelectionRange>();
        /// <summary>
        /// The range being dragged; it is null when no drag is active.
        /// </summary>
        private SelectionRange _current;
        /// <summary>
        /// The anchor where the drag began, kept apart from _current because Start and End swap as
        /// the drag crosses it.
        /// </summary>
        private double _currentStart;
        private Plotter2D _plotter;
        private GeometryGroup _geometryGroup = new GeometryGroup();
        public SelectionRectangle()
        {
        }

        public bool HasActiveRegion { get { return _current != null; } }

        public List<SelectionRange> Ranges
        {
            // Returns copies, so callers can change the result without touching the stored ranges.
            get { return MakeTemporaryRanges(); }
            set
            {
                _ranges.Clear();

                foreach (SelectionRange sr in value)
                {
                    // The stored list holds the given objects themselves, and each loses its
                    // removing flag.
                    sr.IsRemoving = false;
                    _ranges.Add(sr);
                }

                UpdateUIRepresentation();
            }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                return _geometryGroup;
            }
        }

        public void ClearRanges()
        {
            _ranges.Clear();
            UpdateUIRepresentation();
        }

        public void AddRange(double start, double end)
        {
            _ranges.Add(new SelectionRange(start, end));
            UpdateUIRepresentation();
        }

        public void StartNewRange(double start, bool isRemoving)
        {
            _current = new SelectionRange(start, start);
            _currentStart = start;
            _current.IsRemoving = isRemoving;
            UpdateUIRepresentation();
        }

        public void UpdateCurrentRange(double newPoint)
        {
            if (_current != null)
            {
                // For example, an anchor of 5 dragged to 3 gives Start 3 and End 5.
                if (newPoint >= _currentStart)
                {
                    _current.Start = _currentStart;
                    _current.End = newPoint;
                }
                else
                {
                    _current.End = _currentStart;
                    _current.Start = newPoint;
                }

                UpdateUIRepresentation();
            }
        }

        public void AddCurrentRange()
        {
            // A click with no drag is discarded here, and _current is left as it is.
            if (_current == null || _current.Width <= 0)
                return;

            // Unlike MakeTemporaryRanges, this merges into the stored list itself.
            MergeCalculationRegions(_ranges, _current);
            _current = null;
        }

        private void UpdateUIRepresentation()
        {
            // Before attachment there is no viewport transform; OnPlotterAttached redraws once the
            // element is attached.
            if (Plotter == null)
                return;

            UpdateUIRepresentationCore();
        }

        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            plotter.CentralGrid.Children.Add(this);
            var plotter2D = plotter as Plotter2D;
            _plotter = plotter2D;

            // Zooming or panning changes the transform, so every band must be recomputed.
            plotter2D.Viewport.PropertyChanged += Viewport_PropertyChanged;
            UpdateUIRepresentation();
        }

        private void Viewport_PropertyChanged(
            object sender,
            ExtendedPropertyChangedEventArgs e)
        {
            OnViewportPropertyChanged(e);
        }

        protected virtual void OnViewportPropertyChanged(
            ExtendedPropertyChangedEventArgs e)
        {
            UpdateUIRepresentation();
        }

        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            var plotter2D = plotter as Plotter2D;
            plotter2D.Viewport.PropertyChanged -= Viewport_PropertyChanged;
            plotter.CentralGrid.Children.Remove(this);
            _plotter = null;
        }

        public Plotter2D Plotter { get { return _plotter; } }

        Plotter IPlotterElement.Plotter
        {
            get { return _plotter; }
        }

        private List<SelectionRange> MakeTemporaryRanges()
        {
            List<SelectionRange> result = new List<SelectionRange>();

            foreach (SelectionRange sr in _ranges)
                result.Add(new SelectionRange(sr));

            MergeCalculationRegions(result, _current);
            return result;
        }

        private void MergeCalculationRegions(List<SelectionRange> calcRanges, SelectionRange currentRange)
        {
            if (currentRange == null || currentRange.Width == 0)
                return;

            // Removing from an empty set has no effect.
            if ((calcRanges.Count == 0) && (currentRange.IsRemoving))
                return;

            // The target is a copy, so the caller's range is never changed by the trimming below.
            SelectionRange targetRange = new SelectionRange(currentRange);
            List<SelectionRange> tempRanges = new List<SelectionRange>();

            foreach (SelectionRange sr in calcRanges)
            {
                // Skip regions that do not overlap the target
                if ((targetRange.Start > sr.End) || (targetRange.End < sr.Start))
                    continue;

                // Handle contained target region
                if ((targetRange.Start >= sr.Start) && (targetRange.End <= sr.End))
                {
                    // Removing splits the existing range; for example, [2,8] minus [4,6] leaves sr
                    // as [2,4], and [6,8] is added to the list after the loop.
                    if (targetRange.IsRemoving)
                    {
                        SelectionRange tr = new SelectionRange(targetRange.End, sr.End);
                        tempRanges.Add(tr);
                        sr.End = targetRange.Start;
                    }
                    else
                        targetRange.MarkForRemoval();
                    continue;
                }

                // Handle target containing existing region
                if ((targetRange.Start < sr.Start) && (targetRange.End > sr.End))
                {
                    // The existing range is wholly erased; it collapses to zero width and is
                    // dropped by the final RemoveAll.
                    if (targetRange.IsRemoving)
                        sr.End = sr.Start;
                    else
                    {
                        sr.Start = targetRange.Start;
                        sr.End = targetRange.End;
                        targetRange.MarkForRemoval();
                    }

                    continue;
                }

                // Handle target containing start of existing region
                if (targetRange.Start < sr.Start)
                {
                    // The target covers the left part of sr, so a removal moves sr's start to the
                    // target's end.
                    if (targetRange.IsRemoving)
                        sr.Start = targetRange.End;
                    else
                    {
                        // When adding, sr widens to the left and the target shrinks to the part
                        // beyond sr, if there is one.
                        sr.Start = targetRange.Start;
                        targetRange.Start = sr.End;

                        if (targetRange.Width < 0)
                            targetRange.MarkForRemoval();
                    }

                    continue;
                }

                // Handle target containing end of existing region
                if (targetRange.End > sr.End)
                {
                    if (targetRange.IsRemoving)
                        sr.End = targetRange.Start;
                    else
                    {
                        // For example, sr [2,5] with target [4,9] becomes [2,9]; the target
                        // becomes [4,2], which has negative width, and is marked.
                        sr.End = targetRange.End;
                        targetRange.End = sr.Start;

                        if (targetRange.Width < 0)
                            targetRange.MarkForRemoval();
                    }

                    continue;
                }
            }

            // Merge the new regions
            calcRanges.AddRange(tempRanges);

            // Add the new region
            if ((targetRange.Width > 0) && !targetRange.IsRemoving)
            {
                if (targetRange.Width < 0)
                {
                    double save = targetRange.Start;
                    targetRange.Start = targetRange.End;
                    targetRange.End = save;
                }

                // Only a target with a part still uncovered and not meant for removal becomes a
                // new range.
                calcRanges.Add(targetRange);
            }

            // Cleanup any overlaps that might have occurred
            calcRanges.Sort();
            SelectionRange pBase = calcRanges[0];

            for (int i = 1; i < calcRanges.Count; ++i)
            {
                SelectionRange pOverlap = calcRanges[i];

                // The list is sorted by SelectionRange's own ordering; for example,
                // [1,4],[3,7],[9,10] folds into [1,7], and [9,10] becomes the next base.
                if (pBase.End >= pOverlap.Start)
                {
                    if (pBase.End <= pOverlap.End)
                        pBase.End = pOverlap.End;

                    pOverlap.MarkForRemoval();
                }
                else
                    pBase = pOverlap;
            }

            // This clears ranges collapsed to zero width by the steps above.
            calcRanges.RemoveAll(sr => sr.Width == 0);
        }

        private void UpdateUIRepresentationCore()
        {
            // This maps data coordinates to screen pixels; only the X values of the ranges are
            // used.
            CoordinateTransform transform = Plotter.Viewport.Transform;
            _geometryGroup.Children.Clear();

            List<SelectionRange> temp = MakeTemporaryRanges();

            foreach (SelectionRange sr in temp)
            {
                var startPtData = new Point(sr.Start, 0);
                var endPtData = new Point(sr.End, 0);

                var startScreen = startPtData.DataToScreen(transform);
                var endScreen = endPtData.DataToScreen(transform);

                // Y is overridden so each band spans the full height of the viewport's output
                // area.
                startScreen.Y = 0;
                endScreen.Y = Plotter.Viewport.Output.Height;

                Rect dataRect = new Rect(startScreen, endScreen);
                var rg = new RectangleGeometry {Rect = dataRect};
                // Frozen geometries cannot change and are cheaper to render; new ones are built on
                // every redraw.
                rg.Freeze();
                _geometryGroup.Children.Add(rg);
            }
        }
    }
}
