using System.Windows;
using System.Windows.Media;

public static partial class TreeWalkers
{
    /// <summary>
    /// The visual parent, or the logical parent where there is none (content elements, and
    /// elements outside a visual tree).
    /// </summary>
    private static DependencyObject GetVisualOrLogicalParent(DependencyObject element)
    {
        var parent = element is Visual ? VisualTreeHelper.GetParent(element) : null;
        return parent ?? LogicalTreeHelper.GetParent(element);
    }
}
