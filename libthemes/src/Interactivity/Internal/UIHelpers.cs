/*
 * Adds and removes items in a WPF ItemsControl, finds the item or container element under a point,
 * and classifies where a point lies within an element. Insert and remove work on ItemsSource when
 * it is set and on Items otherwise; for ItemsSource they try the non-generic IList first and then
 * fall back to calling Insert or RemoveAt by reflection on a type that implements IList<T>. The
 * point lookups hit-test, then walk up the visual tree until an element maps to an item.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace libthemes.Interactivity.Internal
{
	internal static class UIHelpers
	{
		/// <summary>
		/// ItemsSource is changed directly when set, because Items cannot be edited while a source
		/// is bound; an index of -1 inserts nothing.
		/// </summary>
		public static void AddItem(ItemsControl itemsControl, object item, int insertIndex)
		{
			if (insertIndex != -1)
			{
				if (itemsControl.ItemsSource != null)
				{
					// try ilist
					if (itemsControl.ItemsSource is IList ilist)
					{
						ilist.Insert(insertIndex, item);
						return;
					}

					// try ilist<t>
					var type = itemsControl.ItemsSource.GetType();
					// Reached only when the source is not a non-generic IList; Insert is found by
					// name, and if it is not found nothing is inserted.
					var listInterface = type.GetInterface("IList`1");

					if (listInterface != null)
					{
						type.GetMethod("Insert")?.Invoke(itemsControl.ItemsSource, new [] { insertIndex, item });
					}
				}
				else
					itemsControl.Items.Insert(insertIndex, item);
			}
		}
		
		public static void RemoveItem(ItemsControl itemsControl, object itemToRemove)
		{
			if (itemToRemove != null)
			{
				// The index comes from Items, which follows ItemsSource order, so the index
				// overload can act on either collection.
				var removeIndex = itemsControl.Items.IndexOf(itemToRemove);

				if (removeIndex != -1)
				{
					RemoveItem(itemsControl, removeIndex);
				}
			}
		}

		public static void RemoveItem(ItemsControl itemsControl, int removeIndex)
		{
			// Indices at or past Items.Count are ignored: with 3 items, index 3 removes nothing.
			if (removeIndex != -1 && removeIndex < itemsControl.Items.Count)
			{
				if (itemsControl.ItemsSource != null)
				{
					// try ilist
					if (itemsControl.ItemsSource is IList ilist)
					{
						ilist.RemoveAt(removeIndex);
						return;
					}

					// try ilist<t>
					var type = itemsControl.ItemsSource.GetType();
					var listInterface = type.GetInterface("IList`1");

					if (listInterface != null)
					{
						type.GetMethod("RemoveAt")?.Invoke(itemsControl.ItemsSource, new object[] {removeIndex});
					}
				}
				else
					itemsControl.Items.RemoveAt(removeIndex);
			}
		}

		public static object GetItemFromPointInItemsControl(ItemsControl parent, Point p)
		{
			// ItemFromContainer returns UnsetValue for elements that are not item containers, so
			// the walk goes on past them; reaching the control itself means no item is under the
			// point.
			for (var el = parent.InputHitTest(p) as UIElement; el != null; el = VisualTreeHelper.GetParent(el) as UIElement)
			{
				if (el == parent)
					return null;

				var item = parent.ItemContainerGenerator.ItemFromContainer(el);
				if (item != DependencyProperty.UnsetValue)
				{
					return item;
				}
			}

			return null;
		}

		public static UIElement GetItemContainerFromPoint(ItemsControl itemsControl, Point p)
		{
			// The same walk as the item lookup, but it returns the container element instead of
			// its data item.
			for (var el = itemsControl.InputHitTest(p) as UIElement; el != null; el = VisualTreeHelper.GetParent(el) as UIElement)
			{
				if (el == itemsControl)
					return null;

				var item = itemsControl.ItemContainerGenerator.ItemFromContainer(el);
				if (item != DependencyProperty.UnsetValue)
				{
					return el;
				}
			}

			return null;
		}

		public static bool IsPointInTopHalf(ItemsControl itemsControl, Orientation dropIndication, DragEventArgs e)
		{
			var el = GetItemContainerFromPoint(itemsControl, e.GetPosition(itemsControl));

			if (el == null)
				return false;

			// With a container 100 wide and Horizontal, X = 40 gives true and X = 50 gives false.
			var p = e.GetPosition(el);

			if (dropIndication == Orientation.Horizontal)
			{
				return p.X < ((FrameworkElement)el).ActualWidth / 2;
			}
			
			return p.Y < ((FrameworkElement)el).ActualHeight / 2;
		}

		public static RelativeVerticalMousePosition GetRelativeVerticalMousePosition(FrameworkElement elm, Point pt)
		{
			// A 25-pixel band at the top edge counts as Top, one at the bottom edge as Bottom. A point
			// exactly on the edge falls through to Middle.
			if (pt.Y > 0 && pt.Y < 25)
			{
				return RelativeVerticalMousePosition.Top;
			}

			// With ActualHeight 100, Y = 80 gives Bottom and Y = 75 gives Middle; below a height
			// of 50 the bands overlap and Top wins, since it is checked first.
			if (pt.Y > elm.ActualHeight - 25 && pt.Y < elm.ActualHeight)
			{
				return RelativeVerticalMousePosition.Bottom;
			}

			return RelativeVerticalMousePosition.Middle;
		}

		public static T GetFirstChildOfType<T>(DependencyObject dependencyObject) where T : DependencyObject
		{
			if (dependencyObject == null)
			{
				return default;
			}

			var count = VisualTreeHelper.GetChildrenCount(dependencyObject);

			for (var i = 0; i < count; i++)
			{
				var child = VisualTreeHelper.GetChild(dependencyObject, i);
				// Depth-first, so a child's whole subtree is searched before its next sibling.
				var item = child as T ?? GetFirstChildOfType<T>(child);
				if (item != null)
				{
					return item;
				}
			}

			return default;
		}
	}
}
