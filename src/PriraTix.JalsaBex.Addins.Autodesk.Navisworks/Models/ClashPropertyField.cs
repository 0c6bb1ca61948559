using System.ComponentModel;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models
{
    /// <summary>
    /// The clash properties an issue description can hold; the values are the clash report's logical field indexes
    /// (see <see cref="ClashReportFieldIndexMapper"/>); <see cref="TestName"/> is not a report field.
    /// </summary>
    public enum ClashPropertyField
    {
        /// <summary>
        /// The numbers are field indexes, not just enum positions. Renumbering a member changes
        /// which report field it refers to.
        /// </summary>
        [Description("Clash Name")] ClashName = 0,
        [Description("Distance")] Distance = 1,
        [Description("Description")] Description = 2,
        [Description("Status")] Status = 3,
        [Description("Clash Point")] ClashPoint = 4,
        [Description("Grid Location")] GridLocation = 5,
        [Description("Date Created")] CreatedDate = 6,
        [Description("Approved By")] ApprovedBy = 7,
        [Description("Date Approved")] ApprovalDate = 8,
        [Description("Assigned To")] AssignedTo = 9,
        [Description("Item ID")] ElementId = 10,
        [Description("Layer Name")] ElementLayerName = 11,
        [Description("Item Path")] ElementPath = 12,
        [Description("Quick Properties")] ElementQuickProperties = 13,
        /// <summary>
        /// Members from here use values 20 and up. They stay clear of the 0–13 run used by the
        /// report fields.
        /// </summary>
        [Description("Test Name")] TestName = 20,
        [Description("Priority")] Priority = 21,
        [Description("Resolved By")] ResolvedBy = 22,
        [Description("Date Resolved")] DateResolved = 23
    }
}
