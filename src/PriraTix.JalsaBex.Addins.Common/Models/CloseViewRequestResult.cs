/*
 * Answer to a request to close a view, created only through the allow and deny factories. CanClose
 * can still be changed later through its public setter.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models
{
    public class CloseViewRequestResult
    {
        public bool CanClose { get; set; }
        private CloseViewRequestResult(bool canClose)
        {
            CanClose = canClose;
        }

        public static CloseViewRequestResult CreateAllowCloseResult()
        {
            return new CloseViewRequestResult(true);
        }

        public static CloseViewRequestResult CreateDenyCloseResult()
        {
            return new CloseViewRequestResult(false);
        }
    }
}
