/*
 * A WPF text box that keeps the typed value in its own string and shows only mask characters.
 * Typed text, space, backspace, delete and paste all go through Replace, which rebuilds the value
 * from the current selection, re-masks the display and copies the value into Password. Copy and
 * cut are swallowed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace libthemes.Controls
{
	/// <summary>
	/// A text box that shows one mask character per character typed. Text and Password hold the
	/// real value; the box itself only ever displays the mask.
	/// </summary>
	public class MaskedPasswordBox : TextBox
	{
		private const char MaskChar = '\u25CF';

		public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(
			nameof(Password), typeof(string), typeof(MaskedPasswordBox), new PropertyMetadata(string.Empty));

		private string _text = string.Empty;

		public MaskedPasswordBox()
		{
			// The preview handler catches clipboard commands before the base TextBox runs them.
			CommandManager.AddPreviewExecutedHandler(this, OnPreviewCommand);
		}

		public string Password
		{
			get => (string)GetValue(PasswordProperty);
			set => SetValue(PasswordProperty, value);
		}

		public new string Text
		{
			get => _text;
			set
			{
				_text = value ?? string.Empty;
				base.Text = new string(MaskChar, _text.Length);
			}
		}

		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			Replace(e.Text);
			e.Handled = true;
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Back || e.Key == Key.Delete)
			{
				if (SelectionLength == 0)
				{
					// Back removes the character before the caret and Delete the one at it; at
					// caret 0, Back gives -1 and nothing is removed.
					var start = e.Key == Key.Back ? SelectionStart - 1 : SelectionStart;
					if (start < 0 || start >= _text.Length)
					{
						e.Handled = true;
						return;
					}
					Select(start, 1);
				}
				Replace(string.Empty);
				e.Handled = true;
				return;
			}
			if (e.Key == Key.Space)
			{
				Replace(" ");
				e.Handled = true;
				return;
			}
			base.OnPreviewKeyDown(e);
		}

		private void OnPreviewCommand(object sender, ExecutedRoutedEventArgs e)
		{
			// Copying or cutting would hand out the mask; pasting goes through the real value.
			if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut)
			{
				e.Handled = true;
			}
			else if (e.Command == ApplicationCommands.Paste)
			{
				if (Clipboard.ContainsText())
				{
					Replace(Clipboard.GetText());
				}
				e.Handled = true;
			}
		}

		private void Replace(string input)
		{
			var start = SelectionStart;
			// One mask character per real character makes the selection indices valid in _text, so
			// "abc" with [1,2) selected and input "X" becomes "aXc".
			Text = _text.Remove(start, SelectionLength).Insert(start, input);
			Password = _text;
			// Puts the caret just after the inserted text.
			SelectionStart = start + input.Length;
		}
	}
}
