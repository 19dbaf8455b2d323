/*
 * Writes material quantities from the database into shared parameters on walls. For each wall it
 * reads the height and converts it with ToM, finds the wall's type row by name, and maps the
 * height to a step through the HeightToStep table. It then loads the Consumption rows for that
 * type and step. Each row names a WallParameter whose GUID identifies the shared parameter to set;
 * the parameter's optional unit type decides whether the value is first converted with ToInternal.
 * The walls must already carry these parameters, and a transaction must be open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Db;
using Db.Entity;
using Lannevel.Model;
using Microsoft.EntityFrameworkCore;

namespace Lannevel.Revit
{
    public class ConsumptionService
    {
        private readonly MyDbContext _ctx;

        public ConsumptionService(MyDbContext ctx)
        {
            _ctx = ctx;
        }

        /// <summary>
        ///     Get consumption data from bd and fill wall consumption parameters
        /// </summary>
        /// <param name="walls"></param>
        public void FillConsumptions(IList<Element> walls)
        {
            foreach (var wall in walls)
            {
                var consumptions = GetConsumptions(wall);

                foreach (var con in consumptions)
                {
                    // Runs one database query per consumption row; rows whose parameter is missing
                    // from the database are skipped.
                    var parameter = GetParameter(con);

                    if (parameter == null) continue;
                    var guid = Guid.Parse(parameter.Guid);
                    // RevitType must hold a DisplayUnitType member name, otherwise Enum.Parse
                    // throws; with no UnitTypeId the value is written as stored.
                    var unitType = parameter.UnitTypeId == null
                        ? null
                        : (DisplayUnitType?) Enum.Parse(typeof(DisplayUnitType), parameter.UnitType.RevitType);
                    var value = unitType.HasValue ? con.Value.ToInternal(unitType.Value) : con.Value;
                    // get_Parameter returns null when the wall lacks this shared parameter, so
                    // ParametersService must bind it first or this line throws.
                    wall.get_Parameter(guid).Set(value);
                }
            }
        }

        /// <summary>
        ///     Get parameter from bd
        /// </summary>
        /// <param name="consumption"></param>
        private WallParameter GetParameter(Consumption consumption)
        {
            var parameter = _ctx.Parameters.Where(x => x.Id == consumption.ParameterId)
                .Include(x => x.UnitType)
                .FirstOrDefault();
            return parameter;
        }

        /// <summary>
        ///     Get consumption data by wallinfo
        /// </summary>
        /// <param name="wall"></param>
        private List<Consumption> GetConsumptions(Element wall)
        {
            var wallHeight = GetWallHeight(wall);

            // A wall's Element.Name is its type name, the same value RModel.GetWalls filtered on;
            // if no row matches, wallInfo is null and the next steps throw.
            LightWallInfo wallInfo = _ctx.LightWallInfos
                .FirstOrDefault(x => x.TypeName == wall.Name);

            int step = GetStep(wallInfo, wallHeight);

            // Compares the step from GetStep with WallThickness and returns every matching row;
            // when none match, the list is empty and the wall is left unchanged.
            var consumptions = _ctx.Consumptions
                .Where(x => x.LightWallId == wallInfo.Id && x.WallThickness == step).ToList();
            return consumptions;
        }

        /// <summary>
        ///     Get thickness from database
        /// </summary>
        /// <param name="wallInfo"></param>
        /// <param name="height"></param>
        private int GetStep(LightWallInfo wallInfo, double height)
        {
            // Picks the lowest table height at or above the wall height. With rows 3.0→50 and
            // 4.5→75, a 3.2 wall gets 75 and a 2.0 wall gets 50.
            var heightToStep = _ctx.HeightToStep.Where(x => x.WallId == wallInfo.Id
                                                            && x.Height >= height)
                .OrderBy(x => x.Height)
                .FirstOrDefault();
            // A wall taller than every row gets the highest row, so a 5.0 wall also gets 75; a
            // wall type with no rows makes First throw.
            if (heightToStep == null)
                heightToStep = _ctx.HeightToStep.Where(x => x.WallId == wallInfo.Id)
                    .OrderByDescending(x => x.Height).First();

            var step = heightToStep.Step;
            return step;
        }

        /// <summary>
        ///     Get curren wall height
        /// </summary>
        /// <param name="wall"></param>
        private double GetWallHeight(Element wall)
        {
            // WALL_USER_HEIGHT_PARAM is the unconnected height in Revit's internal feet, and ToM
            // converts it before it is compared with table heights.
            var wallHeight = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble().ToM();
            return wallHeight;
        }
    }
}
