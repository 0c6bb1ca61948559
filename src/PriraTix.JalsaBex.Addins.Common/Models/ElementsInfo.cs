using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Addins.Common.Models;

/// <summary>The elements selected in the view of a viewpoint, by document.</summary>
[DataContract(Name = "SelectedElementsInfo", Namespace = "http://sharedmodels.example/SharedModels/2016/07/DocumentModel")]
public class SelectedElementsInfo
{
    /// <summary>
    /// The initializer does not run when DataContractSerializer creates the object, so a member
    /// missing from the data leaves the list null.
    /// </summary>
    [DataMember]
    public List<DocumentSelectedElements> SelectedElements { get; set; } = new();
}

/// <summary>The elements hidden in the view of a viewpoint, by document.</summary>
[DataContract(Name = "HiddenElementsInfo", Namespace = "http://sharedmodels.example/SharedModels/2016/07/DocumentModel")]
public class HiddenElementsInfo
{
    /// <summary>
    /// The same applies to this list under DataContractSerializer.
    /// </summary>
    [DataMember]
    public List<DocumentHiddenElements> HiddenElements { get; set; } = new();
}
