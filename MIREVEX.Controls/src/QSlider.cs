/*
 * Turns drags of the slider's thumb into ThumbDragStarted and ThumbDragCompleted events, raised
 * with the slider as sender and empty EventArgs, so the drag details are dropped. OnApplyTemplate
 * gets the thumb from the template's PART_Track and wires the two handlers to it.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MIREVEX.Controls
{
	/// <summary>
	/// Represents a control that lets the user select from a range of values by
	/// moving a Thumb control along a Track.
	/// </summary>
	public class QSlider : Slider
	{
		private Thumb _thumb;

		public event EventHandler ThumbDragStarted;
		public event EventHandler ThumbDragCompleted;

		public QSlider()
		{
		}

		void _thumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			if (ThumbDragCompleted != null)
				ThumbDragCompleted(this, new EventArgs());
		}

		void _thumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			if (ThumbDragStarted != null)
				ThumbDragStarted(this, new EventArgs());
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// A new template can replace the thumb, so the handlers are removed from the old thumb
			// before the new one is wired, and a reapplied template does not raise each event
			// twice.
			if (_thumb != null)
			{
				_thumb.DragStarted -= new DragStartedEventHandler(_thumb_DragStarted);
				_thumb.DragCompleted -=
					new DragCompletedEventHandler(_thumb_DragCompleted);
			}

			_thumb = (this.GetTemplateChild("PART_Track") as Track).Thumb;

			if (_thumb != null)
			{
				_thumb.DragStarted +=
					new DragStartedEventHandler(_thumb_DragStarted);
				_thumb.DragCompleted +=
					new DragCompletedEventHandler(_thumb_DragCompleted);
			}
		}
	}
}
