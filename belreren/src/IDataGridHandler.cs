/// <summary>
/// Contract whose one method returns an element exposing data-context access.
/// </summary>
internal interface IDataGridHandler
{
	IFrameworkElementWithDataContext GetElement();
}
