/*
 * Opens a modeless window for choosing and copying wall designs, building a view model from a
 * model wrapper, two event handler objects, the application and the active document, and setting
 * it as the window's data context.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Lannevel.Model;
using Lannevel.View;
using Lannevel.ViewModel;
using System;
using System.IO;
using System.Reflection;

namespace Lannevel.Revit
{
	[Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class StartCmd : IExternalCommand
	{
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Loads the interactivity library from this assembly's folder before any window is
            // created; a null directory name leaves just the bare file name.
            Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "", "System.Windows.Interactivity.dll"));
			try
            {
                UIApplication uiApp = commandData.Application;
                RModel rModel = new RModel(uiApp);
                MyEvent eventHandler = new MyEvent();
                CopyEvent copyEventHandler = new CopyEvent();
                MainVm viewModel = new MainVm(rModel, eventHandler, copyEventHandler, uiApp.Application, uiApp.ActiveUIDocument.Document);
                MainWindow mainWindow = new MainWindow
                {
                    DataContext = viewModel
                };
                // Show returns at once, so the command reports success while the window stays
                // open.
                mainWindow.Show();
                return Result.Succeeded;
            }
            catch (OperationCanceledException)
            {
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                message = ex.Message + "\r\n" + ex.StackTrace;
                return Result.Failed;
            }
        }
    }
}
