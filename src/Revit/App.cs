/*
 * Adds the add-in's ribbon panel at Revit startup with two buttons: one launches StartCmd and the
 * other ConsumptionCmd. When a button is clicked, Revit creates the command class by reflection
 * from the assembly path and the full class name. These strings must therefore match the class
 * names exactly. Both buttons read their small and large icons from the res folder beside the
 * assembly.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;

namespace Lannevel.Revit
{
    public class App : IExternalApplication
    {
        private const string PanelName = "LanneVel";

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication app)
        {
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // CreateRibbonPanel fails for a name already in use, so an existing panel with this
            // name is reused.
            var panel = app.GetRibbonPanels().FirstOrDefault(p => p.Name == PanelName);
            if (panel == null) panel = app.CreateRibbonPanel(PanelName);

            var buttonData = new PushButtonData("startCmd", "Конструкции и узлы",
                Assembly.GetExecutingAssembly().Location, "Lannevel.Revit.StartCmd");
            var button = panel.AddItem(buttonData) as RibbonButton;
            button.Image = new BitmapImage(new System.Uri(Path.Combine(path, "res", "Obvivel16.png")));
            button.LargeImage = new BitmapImage(new System.Uri(Path.Combine(path, "res", "Obvivel32.png")));
            button.ToolTip = "Генерация конструкций стен, потолков и 2D узлов";

            // The \r\n splits the button label over two lines.
            var consumptionButtonData = new PushButtonData("сonsumptionCmd", "Расход\r\nматериалов",
                Assembly.GetExecutingAssembly().Location, "Lannevel.Revit.ConsumptionCmd");
            var consumptionButton = panel.AddItem(consumptionButtonData) as RibbonButton;
            consumptionButton.Image = new BitmapImage(new System.Uri(Path.Combine(path, "res", "Obvivel16.png")));
            consumptionButton.LargeImage = new BitmapImage(new System.Uri(Path.Combine(path, "res", "Obvivel32.png")));
            consumptionButton.ToolTip = "Подготовка модели к расчету расхода материалов";

            return Result.Succeeded;
        }
    }
}
