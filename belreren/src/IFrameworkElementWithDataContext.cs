/// <summary>
/// Contract to test for, read and clear an element's data context.
/// </summary>
internal interface IFrameworkElementWithDataContext
{
	bool HasDataContext();

	object GetDataContext();

	void ClearDataContext();
}
