/*
 * Draws a spinning white arc and ties its visibility and rotation to the IsActive dependency
 * property, updating both when the control loads and whenever the property changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace libthemes.Controls.Loaders
{
	/// <summary>
	/// A turning arc, shown only while IsActive is true.
	/// </summary>
	public class LoadingIndicator : Decorator
	{
		public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
			nameof(IsActive), typeof(bool), typeof(LoadingIndicator), new PropertyMetadata(true, OnIsActiveChanged));

		private readonly RotateTransform _rotation = new RotateTransform();

		public LoadingIndicator()
		{
			// The arc runs the long way from the top to the left of a 40 by 40 box and turns about
			// its centre through the shared _rotation.
			Child = new Path
			{
				Data = Geometry.Parse("M 20,2 A 18,18 0 1 1 2,20"),
				Stroke = Brushes.White,
				StrokeThickness = 4,
				Width = 40,
				Height = 40,
				RenderTransformOrigin = new Point(0.5, 0.5),
				RenderTransform = _rotation
			};
			// IsActive left at its default of true raises no change callback, so loading is what
			// starts the spin.
			Loaded += (sender, e) => Update();
		}

		public bool IsActive
		{
			get { return (bool)GetValue(IsActiveProperty); }
			set { SetValue(IsActiveProperty, value); }
		}

		private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((LoadingIndicator)d).Update();
		}

		private void Update()
		{
			Visibility = IsActive ? Visibility.Visible : Visibility.Collapsed;
			// Each call restarts from 0 degrees; null takes any running animation off the angle.
			_rotation.BeginAnimation(RotateTransform.AngleProperty, IsActive
				? new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever }
				: null);
		}
	}
}
