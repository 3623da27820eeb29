using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ModelService
{
    public static class Motheds
    {
        /// <summary>
        /// Every visual below the element, at any depth.
        /// </summary>
        public static IEnumerable<DependencyObject> GetVisuals(this DependencyObject root)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                yield return child;
                foreach (var visual in child.GetVisuals())
                {
                    yield return visual;
                }
            }
        }
    }
}
