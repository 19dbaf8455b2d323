/*
 * Reads a Revit parameter as a string according to its storage type. Integers and doubles use
 * ToString in the current culture, and doubles stay in internal units. A null string becomes
 * empty, and any other storage type, such as an element id, also yields an empty string.
 */
using Autodesk.Revit.DB;
using System;

namespace Lannevel.Model
{
    public static class ParameterExt
    {
        public static string GetValue(this Parameter p)
        {
            var sValue = string.Empty;
            switch (p.StorageType)
            {
                case StorageType.Integer:
                    sValue = p.AsInteger().ToString();
                    break;
                case StorageType.Double:
                    sValue = p.AsDouble().ToString();
                    break;
                case StorageType.String:
                    sValue = p.AsString() ?? string.Empty;
                    break;
                default:
                    break;
            }

            return sValue;
        }
    }
}
