// Stand-in for AutoCAD's palette sets (Autodesk.AutoCAD.Windows, AcMgd; not served here): a plain object holding the palettes' WPF content and the set's display settings.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows
{
    public enum DockSides
    {
        None = 0,
        Right = 0x2000,
    }

    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 0x10,
        ShowAutoHideButton = 0x20,
        ShowCloseButton = 0x40,
    }

    public class PaletteSet
    {
        public PaletteSet(string name, string cmd, Guid toolId)
        {
            Name = name;
        }

        public string Name { get; }

        public IList<Visual> Palettes { get; } = new List<Visual>();

        public PaletteSetStyles Style { get; set; }

        public bool Visible { get; set; }

        public bool RolledUp { get; set; }

        public DockSides Dock { get; set; }

        public Size MinimumSize { get; set; }

        public Size Size { get; set; }

        public object AddVisual(string name, Visual control)
        {
            Palettes.Add(control);
            return control;
        }
    }
}
