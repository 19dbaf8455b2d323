/*
 * Converts values between Revit internal units and millimetres or metres, and formats
 * fire-resistance and fire-class numbers as text.
 */
using Autodesk.Revit.DB;
using System;
using System.Globalization;

namespace Lannevel.Model
{
    public static class DoubleExt
    {
        public static double ToMm(this double val)
        {
            var mm = UnitUtils.ConvertFromInternalUnits(val, DisplayUnitType.DUT_MILLIMETERS);
            return mm;
        }

        public static double ToM(this double val)
        {
            return UnitUtils.ConvertFromInternalUnits(val, DisplayUnitType.DUT_METERS);
        }

        public static double ToInternal(this double val)
        {
            return UnitUtils.ConvertToInternalUnits(val, DisplayUnitType.DUT_MILLIMETERS);
        }

        public static double ToInternal(this double val, DisplayUnitType unitType)
        {
            var value = UnitUtils.ConvertToInternalUnits(val, unitType);
            return value;
        }

        public static string ToEi(this double val)
        {
            if (val == 0)
                return "Испытания/заключение по запросу";

            var ds = val.ToString("F2", CultureInfo.InvariantCulture).Split(new[] { '.' });
            var result = ds[1] != "00" ? $"E{ds[0]}I{ds[1]}" : $"EI{ds[0]}";
            return result;


        }

        /// <summary>
        /// Zero and negative values each give their own fixed text. Otherwise 1.5 formats as "1.50"
        /// and then "К1 (50)".
        /// </summary>
        public static string ToFireClass(this double val)
        {
            if (val == 0)
                return "Испытания/заключение по запросу";

            if (val < 0)
                return "Нет данных";

            var ds = val.ToString("F2", CultureInfo.InvariantCulture).Split(new[] { '.' });
            var result = $"К{ds[0]} ({ds[1]})";
            return result;
        }
    }
}
