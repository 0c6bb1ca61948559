// Stand-in for the JalsaBex cloud service (not available here): a viewpoint's element lists, written as the add-ins read them (gzip-compressed DataContract XML).
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Text.Json.Nodes;

namespace JalsaBex.WebApi;

/// <summary>
/// Turns the element lists that the add-ins upload with a viewpoint (Web API <c>Element</c> and <c>ModelElement</c>
/// lists) into the documents they read back from the viewpoint's element URLs: elements grouped by document, with
/// hidden models as whole hidden documents.
/// </summary>
public static class Elements
{
    private const string DocumentModel = "http://sharedmodels.example/SharedModels/2016/07/DocumentModel";
    private const string DocumentIdNamespace = "http://sharedmodels.example/SharedModels/2016/07/DocumentId";

    public static byte[] Hidden(JsonArray hiddenElements, JsonArray hiddenModels) => Compress(new HiddenElementsInfo
    {
        HiddenElements = ByDocument(hiddenElements).Select(d => new DocumentHiddenElements { DocumentId = d.Id, ElementsId = d.Elements })
            .Concat((hiddenModels ?? []).Select(m => new DocumentHiddenElements
            {
                DocumentId = new DocumentId { Filename = m.Get("modelName").Str(), Guid = m.Get("modelGuid").Str() },
                ElementsId = [],
                IsModelHidden = true
            })).ToList()
    });

    public static byte[] Selected(JsonArray selectedElements) => Compress(new SelectedElementsInfo
    {
        SelectedElements = ByDocument(selectedElements).Select(d => new DocumentSelectedElements { DocumentId = d.Id, ElementsId = d.Elements }).ToList()
    });

    // An element is known by its IFC GUID, else by the authoring tool's id.
    private static IEnumerable<(DocumentId Id, List<string> Elements)> ByDocument(JsonArray elements) =>
        (elements ?? []).GroupBy(e => (Guid: e.Get("documentGuid").Str(), Filename: e.Get("filename").Str()))
            .Select(g => (new DocumentId { Filename = g.Key.Filename, Guid = g.Key.Guid },
                g.Select(e => e.Get("ifcGuid").Str() ?? e.Get("authoringToolId").Str()).ToList()));

    private static byte[] Compress<T>(T value)
    {
        using var output = new MemoryStream();
        using (var zip = new GZipStream(output, CompressionLevel.Optimal))
        {
            new DataContractSerializer(typeof(T)).WriteObject(zip, value);
        }
        return output.ToArray();
    }

    [DataContract(Name = "HiddenElementsInfo", Namespace = DocumentModel)]
    private sealed class HiddenElementsInfo
    {
        [DataMember] public List<DocumentHiddenElements> HiddenElements { get; set; }
    }

    [DataContract(Name = "SelectedElementsInfo", Namespace = DocumentModel)]
    private sealed class SelectedElementsInfo
    {
        [DataMember] public List<DocumentSelectedElements> SelectedElements { get; set; }
    }

    [DataContract(Name = "DocumentModel", Namespace = DocumentModel)]
    private sealed class DocumentHiddenElements
    {
        [DataMember] public DocumentId DocumentId { get; set; }
        [DataMember] public List<string> ElementsId { get; set; }
        [DataMember] public string InterpreterGuid { get; set; }
        [DataMember] public bool IsModelHidden { get; set; }
    }

    [DataContract(Name = "DocumentSelectedElements", Namespace = DocumentModel)]
    private sealed class DocumentSelectedElements
    {
        [DataMember] public DocumentId DocumentId { get; set; }
        [DataMember] public List<string> ElementsId { get; set; }
        [DataMember] public string InterpreterGuid { get; set; }
        [DataMember] public bool IsEntiereModelIncluded { get; set; }
    }

    [DataContract(Name = "DocumentId", Namespace = DocumentIdNamespace)]
    private sealed class DocumentId
    {
        [DataMember] public string Filename { get; set; }
        [DataMember] public string Guid { get; set; }
    }
}
