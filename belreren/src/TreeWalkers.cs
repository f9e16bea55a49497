using belreren.Native;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections;

public static partial class TreeWalkers
{
    private static IEnumerable<DependencyObject> Ancestors(DependencyObject element)
    {
        DependencyObject current;
        // The element itself is skipped; enumeration starts at the first result of GetVisualOrLogicalParent.
        current = GetVisualOrLogicalParent(element);
        while (current != null)
        {
            yield return current;
            current = GetVisualOrLogicalParent(current);
        }
    }

    /// <summary>
    /// Null is rejected only when enumeration begins, since iterators defer the check.
    /// </summary>
    private static IEnumerable<DependencyObject> AncestorChain(DependencyObject element)
    {
        DependencyObject current;
        // Unlike Ancestors, a null element raises ArgumentNullException instead of reaching GetVisualOrLogicalParent.
        if (element == null)
        {
            throw new ArgumentNullException(LocalizedText.alh(1357504329));
        }
        current = element;
        while ((current = GetVisualOrLogicalParent(current)) != null)
        {
            yield return current;
        }
    }
}
