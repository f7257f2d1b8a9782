/*
 * Keeps the chart's movable text labels on a plotter and in its own list, and keeps the two in
 * step as labels are added, deleted or have their arrows toggled. Each added label is subscribed
 * so that its window commands come back to OnLabelWindowChanged, which updates both the plotter's
 * children and the list. Hit testing and reordering walk that same list, so a label takes part in
 * them only while it is registered here.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay;

namespace MIREVEX.BaseModule
{
    internal class LabelManager
    {
        /// <summary>
        /// Each label's z-index is set to the plotter's own z-index plus this offset when the label
        /// is added.
        /// </summary>
        private static readonly int LabelZOffsetFromPanel = 20;

        private ChartPlotter plotter;

        /// <summary>
        /// Holds every label added and not yet deleted, in order of addition; Labels hands out this
        /// same list, not a copy.
        /// </summary>
        private List<MessageWindow> _labels = new List<MessageWindow>();

        public LabelManager(ChartPlotter plotter)
        {
            this.plotter = plotter;
        }

        public List<MessageWindow> Labels
        {
            get { return _labels; }
        }

        public void AddLabel(string text)
        {
            // Centre of the visible viewport: for a visible area at (10, 0) sized 100 by 50, top
            // is 0 + 25 = 25 and left is 10 + 50 = 60.
            double currentTopViewPort = plotter.Viewport.Visible.Location.Y + plotter.Viewport.Visible.Height / 2;
            double currentLeftViewPort = plotter.Viewport.Visible.Location.X + plotter.Viewport.Visible.Width / 2;
            AddLabel(text, currentTopViewPort, currentLeftViewPort);
        }

        public void AddLabel(string text, double top, double left)
        {
            AddLabel(MessageWindow.MakeDefaultLabel(true, text, top, left));
        }

        public void AddLabel(MessageWindow label)
        {
            label.OnWindowCommand += OnLabelWindowChanged;
            Panel.SetZIndex(label, Panel.GetZIndex(plotter) + LabelZOffsetFromPanel);
            plotter.Children.Add(label);
            _labels.Add(label);

            // The arrow goes onto the plotter only when the label reports it visible and it is not
            // already there; otherwise it is added later by an ArrowShown command.
            if (label.ArrowIsVisible && !plotter.Children.Contains(label.DisplayArrrow))
            {
                plotter.Children.Add(label.DisplayArrrow);
            }
        }

        private void OnLabelWindowChanged(MessageWindow mw, MessageWindow.ClientWindowCommand command)
        {
            // Commands other than the three below fall through with no change.
            switch (command)
            {
                case MessageWindow.ClientWindowCommand.WindowDeleted:
                    plotter.Children.Remove(mw.DisplayArrrow);
                    plotter.Children.Remove(mw);
                    _labels.Remove(mw);
                    break;
                case MessageWindow.ClientWindowCommand.ArrowHidden:
                    if (plotter.Children.Contains(mw.DisplayArrrow))
                    {
                        plotter.Children.Remove(mw.DisplayArrrow);
                    }
                    break;
                case MessageWindow.ClientWindowCommand.ArrowShown:
                    if (!plotter.Children.Contains(mw.DisplayArrrow))
                    {
                        plotter.Children.Add(mw.DisplayArrrow);
                    }
                    break;
            }
        }

        public bool IsPointInsideMessageWindow(Point screenPoint)
        {
            bool result = false;
            // Stops at the first label containing the point; with no labels the result stays
            // false.
            foreach (MessageWindow messageWindow in _labels)
            {
                if (messageWindow.IsPointInWindow(screenPoint))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public void BringLabelsToFront(ChartPlotter plotter)
        {
            foreach (MessageWindow messageWindow in _labels)
            {
                // Removing and re-adding moves each label to the end of the plotter's children,
                // with its visible arrow right after it, while hidden arrows are left alone; this
                // works on the plotter passed in, not the one given to the constructor.
                plotter.Children.Remove(messageWindow);
                plotter.Children.Add(messageWindow);

                if (messageWindow.ArrowIsVisible)
                {
                    plotter.Children.Remove(messageWindow.DisplayArrrow);
                    plotter.Children.Add(messageWindow.DisplayArrrow);
                }
            }
        }
    }
}
