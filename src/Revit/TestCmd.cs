/*
 * Reads a fixed list of parameters from the wall type of each wall instance in the active
 * document. For each parameter the unit-formatted value is preferred, then the raw string, then a
 * fixed placeholder text, collected per wall. Cancellation returns Cancelled, and any other
 * exception puts its text and stack trace into the message and returns Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lannevel.Revit
{
	[Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class TestCmd : IExternalCommand
	{
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            try
            {
                // Only placed walls are collected, not wall types; each type is reached through
                // its wall in LookupParameter.
                List<Wall> walls = new FilteredElementCollector(doc).
                    OfClass(typeof(Wall)).WhereElementIsNotElementType().Cast<Wall>().ToList();
                List<string> pars = new List<string> 
                { 
                    "Имя семейства", "Имя типа", "Описание", "Ширина", "Изоляция 50 мм", "Изоляция 75 мм", "Огнестойкость",
                    "ADSK_Класс пожарной опасности", "Индекс изоляции воздушного шума",
                    "ПН-профиль 100/40", "ПН-профиль 75/40", "ПС-профиль 50/50", 
                };
                walls.ForEach(x =>
                {
                    List<string> values = new List<string>();
                    foreach (string parName in pars)
                    {
                        Parameter parameter = LookupParameter(x, parName);
                        // A missing parameter or a null formatted value falls through to AsString,
                        // then to the placeholder.
                        string val = parameter?.AsValueString();
                        val = val ?? parameter?.AsString() ?? "Нет данных";
                        values.Add(val);
                    }
                }
                );
                return Result.Succeeded;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            catch (System.Exception ex)
            {
                message = ex.Message + "\r\n" + ex.StackTrace;
                return Result.Failed;
            }
        }
        /// <summary>
        /// Same fallback chain as the loop, but looks the parameter up a second time.
        /// </summary>
        private static string GetValue(Wall x, string parName)
        {
            string val = LookupParameter(x, parName)?.AsValueString();
            val = val ?? LookupParameter(x, parName)?.AsString() ?? "Нет данных";
            return val;
        }
        private static Parameter LookupParameter(Wall x, string name)
        {
            return x.WallType.LookupParameter(name);
        }
    }
}
