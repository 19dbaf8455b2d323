/*
 * Example host: does Revit's part and no more, through the Revit stand-in in stubs/. It builds the
 * active model from a text file (one wall a line: type name and height in millimetres), keeps an
 * empty library document for each res/rvt/<name>_<version>.rvt path that RModel opens, runs
 * ConsumptionCmd and prints every shared parameter value it set, then runs the manifest's command
 * entry (TestCmd) as Revit would and prints the results and messages.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Lannevel.Model;
using Lannevel.Revit;

namespace LanneVel.Host
{
    internal static class Program
    {
        private const string Version = "2020";

        private static int Main(string[] args)
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var app = new Application(Version);
            foreach (var name in new[] {"light_walls", "walls", "ceiling", "draftings"})
                new Document(app).SaveAs(Path.Combine(baseDir, "res", "rvt", name + "_" + Version + ".rvt"));

            var doc = new Document(app);
            using (var t = new Transaction(doc, "Open model"))
            {
                t.Start();
                foreach (var line in File.ReadAllLines(args.Length > 0 ? args[0] : Path.Combine(baseDir, "walls.txt")))
                {
                    var fields = line.Split('\t');
                    if (fields.Length < 2) continue;
                    var type = new FilteredElementCollector(doc).OfClass(typeof(WallType)).Cast<WallType>()
                        .FirstOrDefault(x => x.Name == fields[0]) ?? new WallType(doc, fields[0]);
                    new Wall(type, double.Parse(fields[1]).ToInternal());
                }
                t.Commit();
            }

            var data = new ExternalCommandData
                {Application = new UIApplication(app) {ActiveUIDocument = new UIDocument(doc)}};
            string message = null;
            var result = new ConsumptionCmd().Execute(data, ref message, new ElementSet());
            Console.WriteLine($"ConsumptionCmd: {result} {message}");
            var shared = new FilteredElementCollector(doc).OfClass(typeof(SharedParameterElement))
                .Cast<SharedParameterElement>().ToList();
            foreach (var wall in new FilteredElementCollector(doc).OfClass(typeof(Wall)).Cast<Wall>())
            {
                var height = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble().ToMm();
                Console.WriteLine($"{wall.Name} {height} mm");
                foreach (var p in shared.Select(x => wall.get_Parameter(x.GuidValue)).Where(x => x != null))
                    Console.WriteLine($"  {p.Definition.Name} = {p.AsValueString() ?? p.AsString()}");
            }

            var manifest = XDocument.Load(Path.Combine(baseDir, "LanneVel.addin"));
            foreach (var entry in manifest.Root.Elements("AddIn").Where(x => (string) x.Attribute("Type") == "Command"))
            {
                var assembly = Assembly.LoadFrom(Path.Combine(baseDir, (string) entry.Element("Assembly")));
                var command = (IExternalCommand) Activator.CreateInstance(
                    assembly.GetType((string) entry.Element("FullClassName"), true));
                message = null;
                result = command.Execute(data, ref message, new ElementSet());
                Console.WriteLine($"{entry.Element("Name").Value}: {result} {message}");
            }
            return 0;
        }
    }
}
