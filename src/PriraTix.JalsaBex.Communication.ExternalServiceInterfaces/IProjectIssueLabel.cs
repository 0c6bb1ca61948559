namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    public interface IProjectIssueLabel : IIdNameProperty
    {
        /// <summary>
        /// Adds Color, kept as a string, to IIdNameProperty.
        /// </summary>
        string Color { get; set; }
    }
}
