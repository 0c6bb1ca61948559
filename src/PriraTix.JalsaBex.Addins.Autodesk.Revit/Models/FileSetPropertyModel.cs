
/*
 * Holds a file set's Id, Name and checked state; ToString returns Name, so anything that formats
 * the object as text shows the name.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Models
{
    public class FileSetPropertyModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsChecked { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
}
