/*
 * Drags items out of ItemsControls (list views, list boxes) and drops them on other elements. An
 * item dragged from a drag source and dropped on a drop target is reported through OnItemsMoved
 * with the index it was dropped at: the index of the target's item under the mouse, or the
 * target's item count past its last item (0 for a target that is no ItemsControl). The helper
 * moves nothing itself; the handlers do.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MIREVEX.Controls.DragDropper
{
    public class DragDropHelper
    {
        public delegate void MoveItemsDelegate(object movedObject, int insertionIndex);

        public event MoveItemsDelegate OnItemsMoved;

        private const string DataFormat = "MIREVEX.Controls.DragDropper.DragDropHelper";

        private Point _dragStart;
        private object _dragItem;

        #region Public Methods

        public void SetIsDragSource(ItemsControl source, bool isDragSource)
        {
            source.PreviewMouseLeftButtonDown -= Source_PreviewMouseLeftButtonDown;
            source.PreviewMouseMove -= Source_PreviewMouseMove;
            if (isDragSource)
            {
                source.PreviewMouseLeftButtonDown += Source_PreviewMouseLeftButtonDown;
                source.PreviewMouseMove += Source_PreviewMouseMove;
            }
        }

        public void SetIsDropTarget(UIElement target, bool isDropTarget)
        {
            target.DragOver -= Target_DragOver;
            target.Drop -= Target_Drop;
            target.AllowDrop = isDropTarget;
            if (isDropTarget)
            {
                target.DragOver += Target_DragOver;
                target.Drop += Target_Drop;
            }
        }

        #endregion

        #region Drag Source

        private void Source_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var source = (ItemsControl)sender;
            var container = ItemsControl.ContainerFromElement(source, e.OriginalSource as DependencyObject);
            _dragItem = container == null ? null : source.ItemContainerGenerator.ItemFromContainer(container);
            _dragStart = e.GetPosition(source);
        }

        private void Source_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragItem == null || e.LeftButton != MouseButtonState.Pressed)
                return;

            var source = (ItemsControl)sender;
            Vector moved = e.GetPosition(source) - _dragStart;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            object item = _dragItem;
            _dragItem = null;
            DragDrop.DoDragDrop(source, new DataObject(DataFormat, item), DragDropEffects.Move);
        }

        #endregion

        #region Drop Target

        private void Target_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(DataFormat) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private void Target_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormat))
                return;
            e.Handled = true;

            int insertionIndex = 0;
            var target = sender as ItemsControl;
            if (target != null)
            {
                var container = ItemsControl.ContainerFromElement(target, e.OriginalSource as DependencyObject);
                insertionIndex = container == null ? target.Items.Count : target.ItemContainerGenerator.IndexFromContainer(container);
            }

            MoveItemsDelegate handler = OnItemsMoved;
            if (handler != null)
                handler(e.Data.GetData(DataFormat), insertionIndex);
        }

        #endregion
    }
}
