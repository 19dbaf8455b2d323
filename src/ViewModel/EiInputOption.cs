/*
 * Numeric threshold option whose Type property returns ei.
 */
using Autodesk.Revit.DB;

namespace Lannevel.ViewModel
{
    public class EiInputOption : GreaterInputOption
    {
        public string Type => "ei";
    }
}
