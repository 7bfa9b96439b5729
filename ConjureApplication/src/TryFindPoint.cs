namespace ConjureApplication
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Finds the element of a given type under a point.
    /// </summary>
    public static class TryFindPoint
    {
        /// <summary>
        /// Hit-tests the point within reference and walks up the tree to the first T; null when
        /// nothing under the point is or lies within a T.
        /// </summary>
        public static T TryFindFromPoint<T>(UIElement reference, Point point) where T : DependencyObject
        {
            var element = reference.InputHitTest(point) as DependencyObject;
            while (element != null && !(element is T))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as T;
        }
    }
}
