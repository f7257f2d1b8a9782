/*
 * A canvas of panels (UserControls) that the user moves with the mouse. A press on a panel selects
 * it and brings it to the front (OnChildSelected); a panel that is an IDraggablePanel is moved by
 * dragging it from where it allows, and OnChildHasMoved follows the drop. OnChildSizeChanged follows
 * a change of a panel's size. The canvas measures to the extent of its panels, so a scroll viewer
 * around it can reach them all.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MIREVEX.Controls
{
    public class DynamicCanvas : Canvas
    {
        public delegate void SelectedChildDelegate(object sender);
        public delegate void ChildHasMovedDelegate(object sender);
        public delegate void ChildSizedChangedDelegate(object sender);

        public event SelectedChildDelegate OnChildSelected;
        public event ChildHasMovedDelegate OnChildHasMoved;
        public event ChildSizedChangedDelegate OnChildSizeChanged;

        /// <summary>
        /// The panel being dragged, or null when no drag is under way. _dragOffset is the press
        /// point in the panel's own coordinates, and _hasMoved tells a drag from a plain click.
        /// </summary>
        private UserControl _dragged;
        private Point _dragOffset;
        private bool _hasMoved;

        #region Public Methods

        /// <summary>
        /// Canvas.GetTop gives NaN for a panel whose Top was never set; 0 is returned instead, so
        /// the sums in MeasureOverride stay numbers.
        /// </summary>
        public static double GetTop(UserControl element)
        {
            double top = Canvas.GetTop(element);
            return double.IsNaN(top) ? 0 : top;
        }

        public static double GetLeft(UserControl element)
        {
            double left = Canvas.GetLeft(element);
            return double.IsNaN(left) ? 0 : left;
        }

        public static void SetTop(UserControl element, double top)
        {
            Canvas.SetTop(element, top);
        }

        public static void SetLeft(UserControl element, double left)
        {
            Canvas.SetLeft(element, left);
        }

        /// <summary>
        /// Takes top before left, the reverse of x, y order.
        /// </summary>
        public static void SetLocation(UserControl element, double top, double left)
        {
            Canvas.SetTop(element, top);
            Canvas.SetLeft(element, left);
        }

        /// <summary>
        /// Panels must be added through AddChild to be selectable, draggable and tracked for size.
        /// RemoveChild and ClearChildren detach the same handlers.
        /// </summary>
        public void AddChild(UserControl child)
        {
            child.PreviewMouseLeftButtonDown += Child_PreviewMouseLeftButtonDown;
            child.SizeChanged += Child_SizeChanged;
            Children.Add(child);
        }

        public void RemoveChild(UserControl child)
        {
            child.PreviewMouseLeftButtonDown -= Child_PreviewMouseLeftButtonDown;
            child.SizeChanged -= Child_SizeChanged;
            Children.Remove(child);
        }

        public void ClearChildren()
        {
            foreach (UIElement child in Children)
            {
                child.PreviewMouseLeftButtonDown -= Child_PreviewMouseLeftButtonDown;
                ((FrameworkElement)child).SizeChanged -= Child_SizeChanged;
            }
            Children.Clear();
        }

        public void BringToFront(UserControl child)
        {
            // Starts from 0, so the child gets at least 1. With z-indices 0, 3 and 2 the child
            // gets 4, even when it is already on top, so the indices keep rising with each
            // selection.
            int top = 0;
            foreach (UIElement other in Children)
                top = Math.Max(top, Panel.GetZIndex(other));
            Panel.SetZIndex(child, top + 1);
        }

        public void SelectChild(UserControl child)
        {
            BringToFront(child);
            SelectedChildDelegate handler = OnChildSelected;
            if (handler != null)
                handler(child);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The base call measures every child, so DesiredSize is current. The extent is the
        /// furthest right and bottom edge: a panel at left 100 with width 200 makes the width 300.
        /// It is returned whatever the constraint, so an outer scroll viewer sees all panels.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            var extent = new Size();
            foreach (UIElement child in Children)
            {
                var element = child as UserControl;
                if (element == null)
                    continue;
                extent.Width = Math.Max(extent.Width, GetLeft(element) + element.DesiredSize.Width);
                extent.Height = Math.Max(extent.Height, GetTop(element) + element.DesiredSize.Height);
            }
            return extent;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_dragged == null)
                return;

            Point position = e.GetPosition(this);
            // Subtracting the offset keeps the grab point under the mouse. Clamping at 0 stops
            // panels leaving by the top or left edge: with offset (10, 5) and the mouse at (4,
            // 50), left becomes 0 and top 45.
            SetLocation(_dragged, Math.Max(0, position.Y - _dragOffset.Y), Math.Max(0, position.X - _dragOffset.X));
            _hasMoved = true;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (_dragged == null)
                return;

            UserControl moved = _dragged;
            // _dragged is cleared first so that later moves no longer move the panel. The new
            // position may change the extent, so the canvas is measured again. OnChildHasMoved is
            // raised only if a move event came during the drag.
            _dragged = null;
            ReleaseMouseCapture();
            InvalidateMeasure();
            if (_hasMoved && OnChildHasMoved != null)
                OnChildHasMoved(moved);
        }

        #endregion

        #region Private Methods

        private void Child_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var child = (UserControl)sender;
            // Every press selects and raises the panel, whether or not a drag starts.
            SelectChild(child);

            var draggable = child as IDraggablePanel;
            if (draggable == null || !draggable.IsDraggableFromPoint(e.GetPosition(child)))
                return;

            _dragged = child;
            _dragOffset = e.GetPosition(child);
            _hasMoved = false;
            // Capturing the mouse sends the moves and the release to the canvas even when the
            // pointer leaves the panel or the canvas. Handled keeps the press from reaching the
            // panel's own handlers.
            CaptureMouse();
            e.Handled = true;
        }

        private void Child_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A change of a panel's size may change the canvas extent, so the canvas is measured
            // again before the handlers run.
            InvalidateMeasure();
            ChildSizedChangedDelegate handler = OnChildSizeChanged;
            if (handler != null)
                handler(sender);
        }

        #endregion
    }
}
