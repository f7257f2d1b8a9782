/*
 * Turns mouse and keyboard input on the plotter's parent into changes of the viewport's visible
 * data rectangle. A left press starts a pan or a box zoom, chosen by CursorState; mouse moves
 * update it and release ends it. The _isPanning and _isZooming flags carry the gesture between
 * these handlers. A box zoom draws a selection adorner, and on release it pushes the previous
 * visible rectangle onto a stack that PopCurrentZoomRect restores. Each step raises a matching
 * event, and any exception a listener throws is swallowed so navigation carries on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Research.DynamicDataDisplay;
using System.Windows.Input;
using System.Windows;
using System.Windows.Documents;
using Microsoft.Research.DynamicDataDisplay.Navigation;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Navigation for the plotter which allows to pan and zoom plots.
    /// </summary>
    public class TimeChartNavigation : NavigationBase
    {
        /// <summary>
        /// Start and update events are raised after the matching internal step has run, but the
        /// stop events are raised before it, so stop listeners still see the gesture's final state.
        /// </summary>
        public delegate void StartPanningDelegate(MouseButtonEventArgs e);
        public event StartPanningDelegate OnStartPanning;
        public delegate void StopPanningDelegate();
        public event StopPanningDelegate OnStopPanning;
        public delegate void UpdatePanningDelegate(MouseEventArgs e);
        public event UpdatePanningDelegate OnUpdatePanning;
        public delegate void StartZoomingDelegate(MouseButtonEventArgs e);
        public event StartZoomingDelegate OnStartZooming;
        public delegate void StopZoomingDelegate();
        public event StopZoomingDelegate OnStopZooming;
        public delegate void UpdateZoomRectDelegate(Point zoomEndPoint);
        public event UpdateZoomRectDelegate OnUpdateZoomRect;
        public delegate void MouseWheelMoveDelegate(Point mousePos, double wheelRotationDelta);
        /// <summary>
        /// A public delegate field rather than an event, so outside code can also assign or invoke
        /// it directly; it receives the negated wheel delta that was passed to
        /// HandleMouseWheelZoom.
        /// </summary>
        public MouseWheelMoveDelegate OnMouseWheelMove;
        #region consts
        /// <summary>
        /// Zoom factor for one 120-unit wheel notch.
        /// </summary>
        private const double _wheelZoomSpeed = 1.2;
        #endregion // consts

        #region Private fields
        private Point _panningStartPointInScreen;
        private AdornerLayer _adornerLayer;
        private bool _adornerAdded = false;
        private RectangleSelectionAdorner _selectionAdorner;
        /// <summary>
        /// Box-zoom rectangle in this element's screen coordinates; null until the first drag move,
        /// set by UpdateZoomRect, then consumed and reset to null by StopZooming.
        /// </summary>
        private Rect? _zoomRect = null;

        // Helps Zoom out when using in conjunction with VS designer
        private Stack<DataRect> _viewportZoomStack = new Stack<DataRect>();
        /// <summary>
        /// Shift state; it is rewritten on every UpdateZoomRect call before it is read there.
        /// </summary>
        private bool _shouldKeepRatioWhileZooming = false;
        private bool _isZooming = false;
        private bool _isPanning = false;
        /// <summary>
        /// Data point under the cursor at pan start; it stays fixed for the whole drag, and every
        /// move is measured against it.
        /// </summary>
        private Point _panningStartPointInViewport;
        private Point _zoomStartPoint;
        #endregion // Private fields

        /// <summary>
        /// Decides which gesture a left press starts; any value other than Pan or Zoom starts none.
        /// </summary>
        private ChartCursorState _cursorState;

        public ChartCursorState CursorState
        {
            get { return _cursorState; }
            set { _cursorState = value; }
        }

        public DataRect CurrentViewPort
        {
            // Writes go straight to the viewport and push nothing onto the zoom stack.
            get { return Viewport.Visible; }
            set { Viewport.Visible = value; }
        
        }

        private AdornerLayer AdornerLayer
        {
            get
            {
                if (_adornerLayer == null)
                {
                    // Looked up lazily and cached; a null result is not cached, so later accesses
                    // try again.
                    _adornerLayer = AdornerLayer.GetAdornerLayer(this);
                }
                return _adornerLayer;
            }
        }

        public TimeChartNavigation Clone()
        {
            // The clone shares this instance's adorner layer and selection adorner but gets its
            // own stack object; event subscribers and the plotter attachment are not copied.
            TimeChartNavigation copy = new TimeChartNavigation();
            copy._panningStartPointInScreen = _panningStartPointInScreen;
            copy._adornerLayer = _adornerLayer;
            copy._adornerAdded = _adornerAdded;
            copy._selectionAdorner = _selectionAdorner;
            copy._zoomRect = _zoomRect;

            copy._shouldKeepRatioWhileZooming = _shouldKeepRatioWhileZooming;
            copy._isZooming = _isZooming;
            copy._isPanning = _isPanning;
            copy._panningStartPointInViewport = _panningStartPointInViewport;
            copy._zoomStartPoint = _zoomStartPoint;
            copy._cursorState = _cursorState;
            copy._viewportZoomStack = new Stack<DataRect>(_viewportZoomStack);
            return copy;
        }

        public void Clear()
        {
            // Viewport is null while unattached, in which case only the history is cleared.
            _viewportZoomStack.Clear();
            if (Viewport != null)
            {
                Viewport.FitToView();
            }
        }

        /// <summary>
        /// StopZooming calls this before every applied box zoom; wheel zoom and panning never push.
        /// </summary>
        public void PushCurrentZoomRect()
        {
            _viewportZoomStack.Push(Viewport.Visible);
        }

        public void PopCurrentZoomRect()
        {
            // Popping with an empty history leaves the view unchanged.
            if (_viewportZoomStack.Count > 0)
            {
                Viewport.Visible = _viewportZoomStack.Pop();
            }
        }

        public void HandleMouseWheelZoom(Point mousePos, double wheelRotationDelta)
        {
            // The screen point is converted to data coordinates so the zoom centers on the data
            // under the cursor.
            Point position = mousePos.ScreenToViewport(Viewport.Transform);

            // Example: a delta of -120 gives 1 * 1.2 = 1.2, inverted to about 0.833 because it is
            // negative; a delta of 240 gives 2.4.
            double zoomMultipler = Math.Abs(wheelRotationDelta / 120.0);
            zoomMultipler *= _wheelZoomSpeed;
            if (wheelRotationDelta < 0)
            {
                zoomMultipler = 1.0 / zoomMultipler;
            }

            // Zoom
            Viewport.Visible = Viewport.Visible.Zoom(position, zoomMultipler);
        }

        public void StartPanning(MouseButtonEventArgs e)
        {
            // The old visible value captured here pairs with CaptureNewValue in StopPanning, so
            // the whole drag becomes one undo step.
            _panningStartPointInScreen = e.GetPosition(this);
            _panningStartPointInViewport = _panningStartPointInScreen.ScreenToViewport(Viewport.Transform);
            Plotter2D.UndoProvider.CaptureOldValue(Viewport, Viewport2D.VisibleProperty, Viewport.Visible);

            _isPanning = true;
            Viewport.PanningState = Viewport2DPanningState.Start;
        }

        public void StopPanning()
        {
            _isPanning = false;
            Plotter2D.UndoProvider.CaptureNewValue(Plotter2D.Viewport, Viewport2D.VisibleProperty, Viewport.Visible);
            Plotter2D.Viewport.PanningState = Viewport2DPanningState.None;
        }

        public void UpdatePanning(MouseEventArgs e)
        {
            // The current transform already includes earlier pan steps. Example: the drag started
            // over x = 10, and the cursor now maps to x = 8. The delta is +2, so shifting Location
            // by 2 puts x = 10 back under the cursor.
            Point currentPos = e.GetPosition(this).ScreenToViewport(Viewport.Transform);
            Point screenCenter = Viewport.Visible.Location;

            Vector delta = _panningStartPointInViewport - currentPos;
            screenCenter += delta;

            // A zero delta skips the assignment; the ScrollAll cursor appears only once the view
            // actually moves and is cleared in StopPanningGui.
            if (delta.X != 0 || delta.Y != 0)
            {
                Cursor = Cursors.ScrollAll;

                DataRect temp = Viewport.Visible;
                // Only Location changes, so panning never alters the visible width or height.
                temp.Location = screenCenter;
                Viewport.Visible = temp;
            }
        }

        public void StartZoom(MouseButtonEventArgs e)
        {
            _zoomStartPoint = e.GetPosition(this);
            // A press outside the output area leaves _isZooming false, so later moves and the
            // release are ignored for zooming.
            if (Viewport.Output.Contains(_zoomStartPoint))
            {
                _isZooming = true;
            }
        }

        public void StopZooming()
        {
            _isZooming = false;
            // A click with no drag leaves _zoomRect null, so nothing is pushed and the view stays
            // as it was.
            if (_zoomRect != null)
            {
                PushCurrentZoomRect();

                Rect output = Viewport.Output;
                Rect r = _zoomRect.Value;

                // Both corners are mapped to data coordinates with the transform in effect before
                // the new visible rectangle is applied.
                Point p1 = r.TopLeft.ScreenToViewport(Viewport.Transform);
                Point p2 = _zoomRect.Value.BottomRight.ScreenToViewport(Viewport.Transform);

                DataRect newVisible = new DataRect(p1, p2);
                Viewport.Visible = newVisible;
                _zoomRect = null;
            }
        }

        public void UpdateZoomRect(Point zoomEndPoint)
        {
            Rect output = Viewport.Output;

            // Rect built from two points is normalized, so dragging in any direction gives a
            // positive width and height.
            Rect screenRange = new Rect(_zoomStartPoint, zoomEndPoint);

            // Sets NaN or +inf, -inf if produced
            screenRange = Rect.Intersect(screenRange, output);

            // Shift is read live on every move, so pressing or releasing it mid-drag switches
            // aspect locking on or off.
            _shouldKeepRatioWhileZooming = IsShiftPressed();
            if (_shouldKeepRatioWhileZooming)
            {
                // Aspect locking shrinks the box's longer side to match the output's shape.
                // Example: output 400x200 (ratio 2) and a 100x100 drag (ratio 1 < 2) gives height
                // 100/2 = 50.
                double zoomRatio = screenRange.Width / screenRange.Height;
                double outputRatio = output.Width / output.Height;
                if (zoomRatio < outputRatio)
                {
                    double oldHeight = screenRange.Height;
                    double newHeight = screenRange.Width / outputRatio;
                    screenRange.Height = newHeight;
                    // When the drag went upward, the shrunk box no longer contains the start
                    // point, so it is shifted down by the removed height to keep it anchored at
                    // the start corner.
                    if (!screenRange.Contains(_zoomStartPoint))
                    {
                        screenRange.Offset(0, oldHeight - newHeight);
                    }
                }
                else
                {
                    // The box is relatively too wide, so its width is cut to height * outputRatio,
                    // and it is shifted right when the drag went leftward.
                    double oldWidth = screenRange.Width;
                    double newWidth = screenRange.Height * outputRatio;
                    screenRange.Width = newWidth;
                    if (!screenRange.Contains(_zoomStartPoint))
                    {
                        screenRange.Offset(oldWidth - newWidth, 0);
                    }

                }
            }

            _zoomRect = screenRange;
        }

        #region Plotter attaching

        protected override void OnPlotterAttached(Plotter plotter)
        {
            base.OnPlotterAttached(plotter);

            // The handlers go on the parent through Mouse attached events, so presses on any child
            // element reach navigation; OnPlotterDetaching removes these same handlers.
            Mouse.AddMouseDownHandler(Parent, OnMouseDown);
            Mouse.AddMouseMoveHandler(Parent, OnMouseMove);
            Mouse.AddMouseUpHandler(Parent, OnMouseUp);
            Mouse.AddMouseWheelHandler(Parent, OnMouseWheel);
            plotter.KeyDown += OnParentKeyDown;
        }

        protected override void OnPlotterDetaching(Plotter plotter)
        {
            plotter.KeyDown -= OnParentKeyDown;
            Mouse.RemoveMouseDownHandler(Parent, OnMouseDown);
            Mouse.RemoveMouseMoveHandler(Parent, OnMouseMove);
            Mouse.RemoveMouseUpHandler(Parent, OnMouseUp);
            Mouse.RemoveMouseWheelHandler(Parent, OnMouseWheel);
            base.OnPlotterDetaching(plotter);
        }

        
        #endregion

        private void AddSelectionAdorner()
        {
            // The flag prevents a second adorner; if no adorner layer is found, nothing is added
            // and the flag stays false, so the next zoom tries again.
            if (!_adornerAdded)
            {
                AdornerLayer adornerLayer = AdornerLayer;
                if (adornerLayer != null)
                {
                    // The border starts as the current _zoomRect, which is null until the first
                    // drag move.
                    _selectionAdorner = new RectangleSelectionAdorner(this) { Border = _zoomRect };
                    adornerLayer.Add(_selectionAdorner);
                    _adornerAdded = true;
                }
            }
        }

        private void RemoveSelectionAdorner()
        {
            AdornerLayer adornerLayer = AdornerLayer;
            if (adornerLayer != null)
            {
                adornerLayer.Remove(_selectionAdorner);
                // Resetting the flag lets the next zoom create a fresh adorner.
                _adornerAdded = false;
            }
        }

        private void UpdateSelectionAdorner()
        {
            // Relies on AddSelectionAdorner having created _selectionAdorner earlier.
            _selectionAdorner.Border = _zoomRect;
            _selectionAdorner.InvalidateVisual();
        }

        private static bool IsShiftPressed()
        {
            // Reads the live keyboard state rather than any event's modifiers.
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        #region Overridden functions for navigation behavior customization

        protected virtual bool ShouldStartPanning(MouseButtonEventArgs e)
        {
            // Virtual so that subclasses can change which button and cursor state start each
            // gesture.
            return e.ChangedButton == MouseButton.Left && _cursorState == ChartCursorState.Pan;
        }

        protected virtual bool ShouldStartZoom(MouseButtonEventArgs e)
        {
            return e.ChangedButton == MouseButton.Left && _cursorState == ChartCursorState.Zoom;
        }

        protected virtual void OnParentMouseUp(MouseButtonEventArgs e)
        {
            // Order on release: listeners are told first, then capture and visuals are cleaned up,
            // then the gesture's state is ended.
            if (_isPanning && e.ChangedButton == MouseButton.Left)
            {
                if (OnStopPanning != null)
                {
                    try
                    {
                        OnStopPanning.Invoke();
                    }
                    catch { }
                }
                
                StopPanningGui(e);
                
                StopPanning();
            }
            else if (_isZooming && e.ChangedButton == MouseButton.Left)
            {
                if (OnStopZooming != null)
                {
                    try
                    {
                        OnStopZooming.Invoke();
                    }
                    catch { }
                }
                // Capture and the adorner are removed before StopZooming changes the viewport.
                StopZoomingGui();

                StopZooming();
            }
        }

        protected virtual void StopZoomingGui()
        {
            ReleaseMouseCapture();
            RemoveSelectionAdorner();
        }

        protected virtual void StopPanningGui(MouseButtonEventArgs e)
        {
            // Focus goes back to the plotter so that its KeyDown keeps reaching OnParentKeyDown.
            if (!Plotter.IsFocused)
            {
                Plotter2D.Focus();
            }

            ReleaseMouseCapture();
            // ClearValue undoes the ScrollAll cursor set during panning and restores the inherited
            // or styled cursor.
            ClearValue(FrameworkElement.CursorProperty);
        }

        private void OnParentKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.Back)
            {
                // Only an active box zoom reacts, and it is abandoned: the view stays as it was.
                if (_isZooming)
                {
                    _isZooming = false;
                    _zoomRect = null;

                    if (OnStopZooming != null)
                    {
                        try
                        {
                            OnStopZooming.Invoke();
                        }
                        catch { }
                    }

                    ReleaseMouseCapture();
                    RemoveSelectionAdorner();
                    // Marking the key handled stops further handling of Escape or Backspace.
                    e.Handled = true;
                }
            }
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Ctrl is read from the live keyboard state; without Ctrl, the wheel event is left
            // unhandled for other handlers.
            bool ctrlPressed = (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl));
            if (!e.Handled)
            {
                if (ctrlPressed)
                {
                    Point pos = e.GetPosition(this);
                    // Negated, so one forward notch (Delta 120) reaches HandleMouseWheelZoom as
                    // -120, giving a multiplier of 1/1.2.
                    int delta = - e.Delta;
                    HandleMouseWheelZoom(pos,delta);
                    if(OnMouseWheelMove != null)
                    try
                    {
                        OnMouseWheelMove.Invoke(pos,delta);
                    }
                    catch { }
                    e.Handled = true;
                }
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
                // Both checks run for every press, but they need different CursorState values, so
                // at most one gesture starts.
                bool shouldStartPan = ShouldStartPanning(e);
                if (shouldStartPan)
                {
                    StartPanning(e);
                    if (OnStartPanning != null)
                    {
                        try
                        {
                            OnStartPanning.Invoke(e);
                        }
                        catch { }
                    }
                }

                bool shouldStartZoom = ShouldStartZoom(e);
                if (shouldStartZoom)
                {
                    StartZoom(e);
                    // Only a press inside the output area starts a zoom, whose release removes these again.
                    if (_isZooming)
                    {
                        AddSelectionAdorner();
                        CaptureMouse();
                    }
                    // Shift is recorded at the press, and UpdateZoomRect reads it again on each
                    // move.
                    _shouldKeepRatioWhileZooming = IsShiftPressed();
                    e.Handled = true;
                    if (OnStartZooming != null)
                    {
                        try
                        {
                            OnStartZooming.Invoke(e);
                        }
                        catch { }
                    }
                }

                if (!Plotter.IsFocused)
                {
                    Plotter.Focus();
                }

                // Every press on the parent is marked handled, whatever the button or state, so
                // handlers further along the route that skip handled events never see it.
                e.Handled = true;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
                // Moves matter only during a gesture and only while the left button is still down.
                if (_isPanning || _isZooming)
                {
                    if (_isPanning && e.LeftButton == MouseButtonState.Pressed)
                    {
                        // Capture is taken on the first pan move, so the drag keeps receiving
                        // events when the cursor leaves the element.
                        if (!IsMouseCaptured)
                        {
                            CaptureMouse();
                        }

                        UpdatePanning(e);
                        if (OnUpdatePanning != null)
                        {
                            try
                            {
                                OnUpdatePanning.Invoke(e);
                            }
                            catch { }
                        }

                        e.Handled = true;
                    }
                    else if (_isZooming && e.LeftButton == MouseButtonState.Pressed)
                    {
                        Point cur = e.GetPosition(this);
                        UpdateZoomRect(cur);
                        // Must follow UpdateZoomRect, since the adorner draws the _zoomRect that
                        // call has just computed.
                        UpdateSelectionAdorner();
                        if (OnUpdateZoomRect != null)
                        {
                            try
                            {
                                OnUpdateZoomRect.Invoke(cur);
                            }
                            catch { }
                        }
                        e.Handled = true;
                    }
                }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
                // Delegates to the virtual OnParentMouseUp so that subclasses can change release
                // handling.
                OnParentMouseUp(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Losing focus abandons a gesture without applying the zoom rectangle, without
            // capturing an undo value and without raising stop events.
            if (_isZooming)
            {
                RemoveSelectionAdorner();
                _isZooming = false;
            }

            if (_isPanning)
            {
                Plotter2D.Viewport.PanningState = Viewport2DPanningState.None;
                _isPanning = false;
            }

            ReleaseMouseCapture();
            base.OnLostFocus(e);
        }
        #endregion
    }
}
