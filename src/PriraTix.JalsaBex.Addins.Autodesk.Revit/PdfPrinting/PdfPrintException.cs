/*
 * Exception SheetsPdfPrinter.PrintSheet throws for Revit print errors, timeouts and missing output
 * files.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting
{
    public class PdfPrintException : Exception
    {
        public PdfPrintException(string message) : base(message) { }
        public PdfPrintException(string message, Exception innerException) : base(message, innerException) { }
    }
}
