/*
 * Four named arithmetic operations, valued zero to three, Add through Divide.
 */
namespace belreren.Classes
{
	public enum MathOperation
	{
		Add,
		Subtract,
		Multiply,
		Divide
	}
}
