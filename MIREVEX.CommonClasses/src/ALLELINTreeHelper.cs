using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Searches of the visual tree below an element.
    /// </summary>
    public static class ALLELINTreeHelper
    {
        #region Public Methods

        /// <summary>
        /// The element named <paramref name="name"/> at or below <paramref name="element"/>, or null.
        /// Controls on the way have their templates applied first, so named parts of a template
        /// are found even before the control is shown.
        /// </summary>
        public static Visual GetDescendantByName(this Visual element, string name)
        {
            if (element == null)
                return null;

            var frameworkElement = element as FrameworkElement;
            if (frameworkElement != null)
            {
                if (frameworkElement.Name == name)
                    return frameworkElement;
                frameworkElement.ApplyTemplate();
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual found = GetDescendantByName(VisualTreeHelper.GetChild(element, i) as Visual, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The first element of type <typeparamref name="T"/> below <paramref name="element"/>
        /// (depth first), or null.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
                return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The nearest element of type <typeparamref name="T"/> above <paramref name="child"/> (not the
        /// element itself), or null.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = GetParent(child);
            while (parent != null)
            {
                T found = parent as T;
                if (found != null)
                    return found;
                parent = GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// The element of type <typeparamref name="T"/> at <paramref name="point"/> (relative to
        /// <paramref name="reference"/>): the element hit there or the nearest one above it, or null.
        /// </summary>
        public static T TryFindFromPoint<T>(UIElement reference, Point point) where T : DependencyObject
        {
            var element = reference.InputHitTest(point) as DependencyObject;
            if (element == null)
                return null;
            return element as T ?? element.TryFindParent<T>();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The visual parent of an element, or its logical parent where it has none (e.g. inside a text).
        /// </summary>
        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(child);
                if (parent != null)
                    return parent;
            }
            return LogicalTreeHelper.GetParent(child);
        }

        #endregion
    }
}
