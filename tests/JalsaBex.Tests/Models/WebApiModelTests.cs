/*
 * Checks Web API model helpers. One is the filter serializer that turns an issue filter into
 * query-string pairs, and the others are the validity checks on viewpoint input and viewer
 * settings. Each test builds a model in memory and asserts on the pairs or on the boolean the
 * helper returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using JalsaBex.Common.WebAPI.Models.Model.v2.Enums;
using JalsaBex.Common.WebAPI.Models.Model.v2.Serializers;
using JalsaBex.Common.WebAPI.Models.Model.v3.ViewerV2Settings;
using PriraTix.JalsaBex.Common.SharedTypes.Viewer;
using Xunit;

namespace JalsaBex.Tests.Models
{
    public class WebApiModelTests
    {
        [Fact]
        public void IssueFilterSerializer_RepeatsListKeysFormatsDatesAndSkipsNulls()
        {
            // The R format writes the value as it is with a GMT suffix, so a UTC value gives
            // correct and machine-independent text.
            var created = new DateTime(2024, 3, 5, 10, 0, 0, DateTimeKind.Utc);
            var filter = new IssueFilterSummary
            {
                Term = "wall",
                StatusIds = new List<int> { 3, 4 },
                CreationDateStart = created,
                IsUnlinked = true
            };

            // Each set property becomes a pair keyed with the filters. prefix. A list gives one
            // pair per element, booleans use their default text, and unset properties produce
            // nothing.
            var query = new IssueFilterSerializer().SerializeFilterForQueryParams(filter);

            // Both sides are sorted by key plus value, so the order the pairs are emitted in is
            // not checked. StatusIds 3 and 4 yields two pairs under the same key.
            Assert.Equal(new[]
            {
                new KeyValuePair<string, string>("filters.Term", "wall"),
                new KeyValuePair<string, string>("filters.StatusIds", "3"),
                new KeyValuePair<string, string>("filters.StatusIds", "4"),
                new KeyValuePair<string, string>("filters.CreationDateStart", created.ToString("R")),
                new KeyValuePair<string, string>("filters.IsUnlinked", "True")
            }.OrderBy(kv => kv.Key + kv.Value), query.OrderBy(kv => kv.Key + kv.Value));
        }

        [Theory]
        [InlineData(ViewType.None, false)]
        [InlineData(ViewType.TwoD, true)]
        [InlineData(ViewType.Floorplan, true)]
        public void ViewpointInput_AcceptsOnlyKnownViewTypes(ViewType viewType, bool valid)
        {
            Assert.Equal(valid, new ViewpointInput { ViewType = viewType }.IsModelValid());
        }

        [Fact]
        public void ViewerV2Settings_AcceptOnlyTheViewerV2VisibilityModes()
        {
            // HighlightAll is accepted for issue settings, while KeepCurrentState, from the same
            // enum, makes the settings invalid.
            Assert.True(new UserViewerV2Settings { SettingsIssue = new UserViewerV2SettingsIssue { ThreeDElementVisibility = Viewer3DElementVisibilityType.HighlightAll } }.IsValid());
            Assert.False(new UserViewerV2Settings { SettingsIssue = new UserViewerV2SettingsIssue { ThreeDElementVisibility = Viewer3DElementVisibilityType.KeepCurrentState } }.IsValid());
        }
    }
}
