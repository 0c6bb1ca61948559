using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
	/// <summary>
	/// Project 3D Models Folder Input
	/// </summary>
	public class Project3DModelsFolderInput : NamedItem
	{
	}
}
