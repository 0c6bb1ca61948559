/*
 * Event data carrying one picked 3D point, assigned in the constructor and read-only afterwards.
 */
using System;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common
{
    public class PickedPointEventArgs : EventArgs
    {
        public PickedPointEventArgs(Point3D point)
        {
            Picked3DPoint = point;
        }

        public Point3D Picked3DPoint { get; }
    }
}
