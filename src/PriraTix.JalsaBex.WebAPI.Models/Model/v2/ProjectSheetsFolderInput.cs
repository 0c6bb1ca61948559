namespace PriraTix.JalsaBex.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project Sheets Folder Input
	/// </summary>
	public class ProjectSheetsFolderInput : NamedItem
	{
	}
}
