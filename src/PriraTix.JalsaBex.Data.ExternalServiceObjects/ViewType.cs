namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// View type of a viewpoint; the values match the Web API's ViewType.
    /// </summary>
    public enum ViewType
    {
        None = 0,
        D2 = 1,
        D3 = 2,
        SingleImage = D2,
        Navisworks = D3
    }
}
