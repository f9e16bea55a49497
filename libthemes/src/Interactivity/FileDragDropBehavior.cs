/*
 * Attaching a behavior object to an element enables dropping there and hooks static preview
 * handlers that accept only file drops and pass the paths to that object's FilesDropped event.
 */
using System;
using System.Windows;

namespace libthemes.Interactivity
{
	/// <summary>
	/// Raises FilesDropped with the paths of files dropped on the element it is attached to
	/// through FileDragDropBehavior.Behavior.
	/// </summary>
	public class FileDragDropBehavior : DependencyObject
	{
		public static readonly DependencyProperty BehaviorProperty = DependencyProperty.RegisterAttached(
			"Behavior", typeof(FileDragDropBehavior), typeof(FileDragDropBehavior), new PropertyMetadata(null, OnBehaviorChanged));

		public event EventHandler<FilesDroppedEventArgs> FilesDropped;

		public static FileDragDropBehavior GetBehavior(UIElement element)
		{
			return (FileDragDropBehavior)element.GetValue(BehaviorProperty);
		}

		public static void SetBehavior(UIElement element, FileDragDropBehavior value)
		{
			element.SetValue(BehaviorProperty, value);
		}

		private static void OnBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is UIElement element)
			{
				// Handlers are removed before being added, so swapping one behavior for another
				// never hooks them twice; null leaves them off and drops disabled.
				element.AllowDrop = e.NewValue != null;
				element.PreviewDragOver -= OnDragOver;
				element.PreviewDrop -= OnDrop;
				if (e.NewValue != null)
				{
					element.PreviewDragOver += OnDragOver;
					element.PreviewDrop += OnDrop;
				}
			}
		}

		private static void OnDragOver(object sender, DragEventArgs e)
		{
			// Only file lists get the Copy effect; anything else shows no drop.
			e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
			e.Handled = true;
		}

		private static void OnDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
			{
				// The behavior is looked up on the element at drop time, so whichever one is
				// attached now gets the event; drops of other data stay unhandled.
				GetBehavior((UIElement)sender)?.FilesDropped?.Invoke(sender, new FilesDroppedEventArgs(files));
				e.Handled = true;
			}
		}
	}
}
