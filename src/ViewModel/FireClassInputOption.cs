/*
 * Numeric threshold option whose Type property returns fireClass.
 */
using Autodesk.Revit.DB;

namespace Lannevel.ViewModel
{
    public class FireClassInputOption : GreaterInputOption
    {
        public string Type => "fireClass";
    }
}
