namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    /// <summary>
    /// A hub reduced to its Id and Name, both settable.
    /// </summary>
    public interface IHubSummary
    {
        int Id { get; set; }
        string Name { get; set; }
    }
}
