namespace PriraTix.JalsaBex.Addins.Common.Models.Publishing;

public enum IfcUploadOption
{
    CreateModel,
    AddRevision
}
