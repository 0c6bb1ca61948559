namespace JalsaBex.Common.WebAPI.Models.Model.v3.ClashTest
{
    /// <summary>
    /// A clash test of the project, identified by the GUID the model application gives it.
    /// </summary>
    public class ClashTest
    {
        /// <summary>
        /// This is a plain string as the model application gives it, not a parsed Guid.
        /// </summary>
        public string Guid { get; set; }

        public string Name { get; set; }
    }
}
