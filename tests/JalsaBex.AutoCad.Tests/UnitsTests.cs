/*
 * Checks that AutoCadAddinReference turns a length in meters into text in the active drawing's
 * units, and gives null when there is no value or no active drawing.
 */
using Autodesk.AutoCAD.DatabaseServices;
using PriraTix.JalsaBex.Addins.Autodesk.AutoCAD;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace JalsaBex.AutoCad.Tests
{
    [Collection("AutoCAD document")]
    public class UnitsTests
    {
        /// <summary>
        /// 1.5 m gives 1500 mm, 1.5 / 0.3048 = 4.92126 ft, and 1.5 m, each written with five
        /// decimals.
        /// </summary>
        [Theory]
        [InlineData(UnitsValue.Millimeters, "1500.00000")]
        [InlineData(UnitsValue.Feet, "4.92126")]
        [InlineData(UnitsValue.Meters, "1.50000")]
        public void Meters_are_shown_in_the_drawings_units(UnitsValue units, string expected)
        {
            Drawing.Open(units);

            Assert.Equal(expected, new AutoCadAddinReference().TryConvertFromMeters(1.5));
        }

        [Fact]
        public void Nothing_is_converted_without_a_value_or_an_active_drawing()
        {
            Drawing.Open();
            Assert.Null(new AutoCadAddinReference().TryConvertFromMeters(null));

            // Clearing the active document is enough to make the conversion give null.
            Application.DocumentManager.MdiActiveDocument = null;
            Assert.Null(new AutoCadAddinReference().TryConvertFromMeters(1.5));
        }
    }
}
