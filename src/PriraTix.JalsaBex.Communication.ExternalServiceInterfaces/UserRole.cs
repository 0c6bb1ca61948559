/*
 * User roles as flags: Admin, 255, contains Editor's bit 128; Reader is 0.
 */
using System;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
    [Flags]
    public enum UserRole
    {
        Reader = 0,
        Editor = 128,
        Admin = 255
    }
}
