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

        #endregion
    }
}
