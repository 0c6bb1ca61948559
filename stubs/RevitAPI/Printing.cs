// Stand-in for the Revit API's printing (Autodesk.Revit.DB, RevitAPI.dll; not served here): the print manager keeps its driver, paper sizes and parameters, and hands printed views to a driver a test plugs in.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class PrintManager
    {
        private readonly Document document;

        internal PrintManager(Document document)
        {
            this.document = document;
        }

        public string PrinterName { get; private set; }

        public bool CombinedFile { get; set; }

        public PaperSizeSet PaperSizes { get; } = new PaperSizeSet();

        public PrintSetup PrintSetup { get; } = new PrintSetup();

        /// <summary>The print driver: what a printed view becomes (none outside a host with printers).</summary>
        public static Action<string, View, PrintParameters> Driver { get; set; }

        public void SelectNewPrintDriver(string printerName) => PrinterName = printerName;

        /// <summary>
        /// Apply does nothing in this stub; in the Revit API it applies the current print settings.
        /// </summary>
        public void Apply()
        {
        }

        internal void Print(ViewSet views)
        {
            if (Driver == null)
            {
                throw new Exceptions.InvalidOperationException($"The printer '{PrinterName}' is not available.");
            }

            foreach (var view in views)
            {
                Driver(PrinterName, view, PrintSetup.CurrentPrintSetting.PrintParameters);
            }
        }
    }

    public class PaperSize
    {
        public PaperSize(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class PaperSizeSet : IEnumerable
    {
        private readonly List<PaperSize> sizes = new List<PaperSize>();

        public int Size => sizes.Count;

        public void Insert(PaperSize paperSize) => sizes.Add(paperSize);

        public PaperSizeSetIterator ForwardIterator() => new PaperSizeSetIterator(sizes);

        public IEnumerator GetEnumerator() => sizes.GetEnumerator();
    }

    public class PaperSizeSetIterator : IDisposable
    {
        private readonly List<PaperSize> sizes;
        private int index = -1;

        internal PaperSizeSetIterator(List<PaperSize> sizes)
        {
            this.sizes = sizes;
        }

        public object Current => sizes[index];

        public bool MoveNext() => ++index < sizes.Count;

        public void Reset() => index = -1;

        public void Dispose()
        {
        }
    }

    public interface IPrintSetting
    {
        PrintParameters PrintParameters { get; }
    }

    public class PrintSetting : IPrintSetting
    {
        public string Name { get; set; }

        public PrintParameters PrintParameters { get; } = new PrintParameters();
    }

    public class PrintSetup
    {
        private readonly List<PrintSetting> saved = new List<PrintSetting>();

        public IPrintSetting InSession { get; } = new PrintSetting { Name = "<In-Session>" };

        public IPrintSetting CurrentPrintSetting { get; set; }

        public PrintSetup()
        {
            CurrentPrintSetting = InSession;
        }

        public bool SaveAs(string newName)
        {
            // The saved setting gets default parameters instead of the current ones, whereas the
            // Revit API's SaveAs saves the current print setting under the new name.
            saved.Add(new PrintSetting { Name = newName });
            return true;
        }
    }

    public class PrintParameters
    {
        public PaperSize PaperSize { get; set; }

        public PageOrientationType PageOrientation { get; set; }

        public PaperPlacementType PaperPlacement { get; set; }

        public ZoomType ZoomType { get; set; }

        public int Zoom { get; set; } = 100;

        public HiddenLineViewsType HiddenLineViews { get; set; }
    }
}
