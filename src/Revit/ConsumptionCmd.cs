/*
 * Prepares walls for material quantity take-off in two committed steps. First, the shared
 * parameters listed in the database are bound to the Walls category. Then the walls found by
 * RModel.GetWalls get their parameter values from the database. Each step runs in its own
 * transaction, so a failure in the second step keeps the parameters added by the first. An
 * exception in either step rolls back only that step and returns its message to Revit with
 * Result.Failed.
 */
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Db;
using Lannevel.Model;

namespace Lannevel.Revit
{
    /// <summary>
    /// Manual mode lets the command open its own transactions, which both helper methods do.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class ConsumptionCmd : IExternalCommand
    {
        private MyDbContext _ctx;
        private RModel _rModel;

        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            var uiApp = commandData.Application;
            var app = uiApp.Application;
            var doc = uiApp.ActiveUIDocument.Document;

            using (_ctx = new MyDbContext())
            {
                _rModel = new RModel(uiApp);

                // AddParameters returns true only on failure, with execute already set to Failed,
                // so filling is skipped. Filling must come second because it writes through the
                // shared parameters bound here.
                if (AddParameters(ref message, app, doc, out var execute))
                    return execute;
                FillConsumptions(ref message, doc, out execute);
                return execute;
            }
        }

        /// <summary>
        ///     Add parameters
        /// </summary>
        /// <param name="message"></param>
        /// <param name="app"></param>
        /// <param name="doc"></param>
        /// <param name="execute"></param>
        private bool AddParameters(ref string message, Autodesk.Revit.ApplicationServices.Application app,
            Document doc, out Result execute)
        {
            using (var t = new Transaction(doc))
            {
                t.Start("Add parameters");
                try
                {
                    new ParametersService(app, doc, _ctx).AddParameters();
                }
                catch (System.Exception exception)
                {
                    t.RollBack();
                    message = exception.Message;
                    {
                        execute = Result.Failed;
                        // True tells Execute to stop, and execute carries the result it must
                        // return.
                        return true;
                    }
                }

                t.Commit();
            }

            execute = Result.Succeeded;
            return false;
        }



        /// <summary>
        ///     Fill consumptions
        /// </summary>
        /// <param name="message"></param>
        /// <param name="doc"></param>
        /// <param name="execute"></param>
        private void FillConsumptions(ref string message, Document doc, out Result execute)
        {
            ConsumptionService cs = new ConsumptionService(_ctx);
            using (var t = new Transaction(doc))
            {
                t.Start("Walls consumption");
                try
                {
                    // Wall collection runs inside the try, so its failures are reported the same
                    // way. A wall without a needed parameter or database row throws, which rolls
                    // back every value set so far.
                    IList<Element> walls = _rModel.GetWalls(doc);
                    cs.FillConsumptions(walls);
                }
                catch (System.Exception exception)
                {
                    t.RollBack();
                    message = exception.Message;
                    {
                        execute = Result.Failed;
                        return;
                    }
                }

                t.Commit();
            }

            execute = Result.Succeeded;
        }
    }
}
