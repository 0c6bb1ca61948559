/*
 * Plain data and view-model types for clash reports: comment and result records, report field and
 * status-flag items that push the user's choices back into the Navisworks interop report objects,
 * and a mapper from live report field indices to logical ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using Interop = Autodesk.Navisworks.Api.Interop;
using Point3D = PriraTix.JalsaBex.Data.ExternalServiceObjects.Point3D;

namespace PriraTix.JalsaBex.Addins.Autodesk.Navisworks.Models
{

    internal class ClashCommentReportModel
    {
        public int Id { get; set; }
        public string Comment { get; set; }
        public DateTime Date { get; set; }
    }

    internal static class ClashReportFieldIndexMapper
    {
        private static readonly IReadOnlyDictionary<int, int> InsertedLiveIndexToLogical =
            new Dictionary<int, int>
            {
                {6, 21},
                {7, 22},
                {12, 23}
            };

        /// <summary>
        /// Three live indices map to fixed logical slots; any other index is shifted down by how
        /// many of those slots lie before it. Examples: live 6 gives 21, live 5 gives 5, live 8
        /// gives 8 - 2 = 6 (6 and 7 are lower), live 13 gives 13 - 3 = 10.
        /// </summary>
        public static int ToLogicalIndex(int liveIndex)
        {
            if (InsertedLiveIndexToLogical.TryGetValue(liveIndex, out var logicalIndex))
                return logicalIndex;

            int insertedCount = InsertedLiveIndexToLogical.Keys.Count(insertedIndex => insertedIndex < liveIndex);
            return liveIndex - insertedCount;
        }
    }

    internal class ClashResultModel
    {
        /// <summary>
        /// The "B" format wraps the Guid in braces; the value is null when no test is set.
        /// </summary>
        public string ClashTestGuid => ClashTest?.Guid.ToString("B");

        public ClashTest ClashTest { get; set; }
        public IClashResult ClashResult { get; set; }
        public bool IsClashGroup => ClashResult is ClashResultGroup;

        /// <summary>
        /// Null-safe: a missing ClashTest yields a null name instead of an exception.
        /// </summary>
        public string ClashTestName => ((SavedItem) ClashTest)?.DisplayName;
    }

    internal class ClashResultReportProperty
    {
        public string ImagePath { get; set; }
        public Point3D ClashPoint { get; set; }
        public string Guid { get; set; }
        public string Properties { get; set; }
        public string Element1Guid { get; set; }
        public string Element2Guid { get; set; }

        public ICollection<ClashCommentReportModel> Comments { get; set; } = new List<ClashCommentReportModel>();
    }

    public class ClashPropertyModel : ViewModel, ICheckComboBoxItemModel
    {
        private string name;

        /// <summary>
        /// Builds the "select all" entry; a field index of -1 is what IsSelectAllItem checks.
        /// </summary>
        private ClashPropertyModel()
        {
            fieldIndex = -1;
            Name = "[" + PriraTix.JalsaBex.Addins.Common.Properties.Resources.SelectAll + "]";
        }

        public ClashPropertyModel(int id, string name)
        {
            fieldIndex = id;
            Name = name;
        }

        public ClashPropertyModel(int fieldIndex, Interop.LcClReportField reportField)
        {
            this.fieldIndex = fieldIndex;
            this.reportField = reportField;
            reportField.GetUserNameW(out var str);
            Name = str;
        }

        public bool IsSelectAllItem => fieldIndex == -1;

        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool Locked { get; set; }
        private readonly Interop.LcClReportField reportField;
        private readonly int fieldIndex;

        /// <summary>
        /// Reinterprets the stored index as a ClashPropertyField; for the select-all item this is
        /// the value -1.
        /// </summary>
        public ClashPropertyField Field => (ClashPropertyField) fieldIndex;

        public static ClashPropertyModel CreateSelectAllItem()
        {
            return new ClashPropertyModel();
        }

        /// <summary>
        /// Requires an instance built from a report field; the other two constructors leave
        /// reportField unset.
        /// </summary>
        public void SetEnabled(bool isEnabled)
        {
            reportField.SetEnabled(isEnabled);
        }
    }

    public class ClashStatusModel : ViewModel
    {
        
        private bool selected;

        public ClashStatusModel(int statusFlagIndex, Interop.LcClStatusFlag statusFlag)
        {
            StatusFlagIndex = statusFlagIndex;
            StatusFlag = statusFlag;
            statusFlag.GetUserNameW(out var str);
            Name = str;
        }

        public string Name { get; set; }

        /// <summary>
        /// Setting the value first enables or disables the interop status flag, then invokes
        /// OnSelectedChanged, then raises PropertyChanged. OnSelectedChanged is invoked without a
        /// null check, so it must be assigned before Selected is set.
        /// </summary>
        public bool Selected
        {
            get => selected;

            set
            {
                selected = value;
                StatusFlag.SetEnabled(value);
                OnSelectedChanged();
                OnPropertyChanged(nameof(Selected));
            }
        }

        public Interop.LcClStatusFlag StatusFlag { get; set; }

        /// <summary>
        /// Reinterprets StatusFlagIndex as a ClashResultStatus value.
        /// </summary>
        public ClashResultStatus Status => (ClashResultStatus) StatusFlagIndex;

        public int StatusFlagIndex { get; set; }

        public delegate void OnSelectedChangedDelegate();

        public OnSelectedChangedDelegate OnSelectedChanged { get; set; }
    }
}
