/*
 * A single button-set value, YesNoCancel, whose underlying number is zero.
 */
namespace belreren.Controls.MessageBox
{
	public enum MsgBoxButtons
	{
		YesNoCancel
	}
}
