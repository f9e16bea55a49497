/*
 * Three answers, Yes, No and Cancel, with underlying values zero to two.
 */
namespace belreren.Controls.MessageBox
{
	public enum MsgBoxResult
	{
		Yes,
		No,
		Cancel
	}
}
