/*
 * Checks shared enums and interpreter lookups from the common libraries. Display names and
 * descriptions are read from attributes on the enum fields, and interpreter GUIDs convert to
 * display strings and back, with a fallback in each direction.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using JalsaBex.Common.BIMModeling;
using PriraTix.JalsaBex.Common.SharedTypes.Issues;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;
using Xunit;

namespace JalsaBex.Tests.Models
{
    public class SharedTypesTests
    {
        /// <summary>
        /// Finds the static field behind a single enum member so that its attributes can be read. A
        /// combined flags value has no field of its own, so it would find nothing.
        /// </summary>
        private static FieldInfo Field(Enum value) => value.GetType().GetField(value.ToString());

        [Fact]
        public void EnumDisplayNamesAndDescriptions_ReadTheCommonResources()
        {
            // GetName goes through DisplayAttribute, which resolves the name from its resource
            // type when one is set.
            Assert.Equal("Admin", Field(ProjectRole.Admin).GetCustomAttribute<DisplayAttribute>().GetName());
            Assert.Equal("Due date", Field(GroupByField.DueDate).GetCustomAttribute<DescriptionAttribute>().Description);
        }

        [Fact]
        public void InterpreterGuids_MapToDisplayNamesBothWays()
        {
            Assert.Equal("Revit", InterpreterGuidValues.GetInterpreterDisplayString(InterpreterGuidValues.RevitInterpreterGuid, "?"));
            // An unknown GUID yields the caller's fallback string rather than an exception.
            Assert.Equal("?", InterpreterGuidValues.GetInterpreterDisplayString(Guid.NewGuid(), "?"));
            Assert.Equal(InterpreterGuidValues.IfcInterpreterGuid, InterpreterGuidValues.GetInterpreterGuidFromDisplayString("ifc"));
            // The reverse lookup takes no fallback and returns Guid.Empty for a name it does not
            // know.
            Assert.Equal(Guid.Empty, InterpreterGuidValues.GetInterpreterGuidFromDisplayString("unknown"));
        }
    }
}
