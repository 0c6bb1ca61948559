/*
 * Event data with a settable RefreshTokenTask that stays null until assigned.
 */
using System;
using System.Threading.Tasks;

namespace PriraTix.JalsaBex.Addins.Common
{
    public class RefreshTokenRequestEventArgs : EventArgs
    {
        public Task? RefreshTokenTask { get; set; } = null;
    }
}
