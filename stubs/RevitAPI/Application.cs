/*
 * Stand-in for the Revit API: the application with its shared-parameter file and the documents
 * it can open, and the UI side (commands, external events, ribbon) that the host drives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        /// <summary>The documents held for file paths, as files on disk are for Revit.</summary>
        internal readonly Dictionary<string, Document> Files = new Dictionary<string, Document>();

        public Application(string versionNumber)
        {
            VersionNumber = versionNumber;
        }

        public string VersionNumber { get; }
        public string SharedParametersFilename { get; set; } = "";
        public Creation.Application Create { get; } = new Creation.Application();

        public Document OpenDocumentFile(string fileName)
        {
            if (!Files.TryGetValue(Path.GetFullPath(fileName), out var document))
                throw new FileNotFoundException("The file could not be opened.", fileName);
            return document;
        }

        /// <summary>
        /// Reads Revit's tab-separated shared-parameter file; null when it is not set or missing.
        /// TEXT parameters store strings, INTEGER and YESNO integers, every other type doubles.
        /// </summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename))
                return null;
            var file = new DefinitionFile();
            foreach (var fields in File.ReadAllLines(SharedParametersFilename).Select(x => x.Split('\t')))
            {
                if (fields[0] == "GROUP")
                    file.Groups.Add(new DefinitionGroup { Name = fields[2] });
                else if (fields[0] == "PARAM")
                {
                    // Every type except TEXT, INTEGER and YESNO is stored as Double here, while
                    // Revit stores URL as String and MATERIAL as ElementId.
                    var storage = fields[3] == "TEXT" ? StorageType.String
                        : fields[3] == "INTEGER" || fields[3] == "YESNO" ? StorageType.Integer
                        : StorageType.Double;
                    // The GROUP line's own id is ignored, and a PARAM goes to the group at its
                    // listed position, which is its group column minus one; with groups 1 and 3
                    // listed, a PARAM of group 3 asks for position 2 and throws, whereas Revit
                    // matches groups by id.
                    file.Groups[int.Parse(fields[5]) - 1].Definitions
                        .Add(new ExternalDefinition(Guid.Parse(fields[1]), fields[2], storage) { DataType = fields[3] });
                }
            }
            return file;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ElementSet : List<Element>
    {
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application)
        {
            Application = application;
            ExternalEvent.Host = this;
        }

        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        /// <summary>The type whose placement was last requested; Revit starts it after the command.</summary>
        public ElementType PlacementRequest { get; private set; }

        public void PostRequestForElementTypePlacement(ElementType elementType)
        {
            if (elementType.Document != Document)
                throw new ArgumentException("The type is not in this document.");
            PlacementRequest = elementType;
        }
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    /// <summary>
    /// Raise queues the handler; the host then calls each queued handler's Execute with its
    /// UIApplication, one after another, as Revit does when it is idle.
    /// </summary>
    public class ExternalEvent
    {
        internal static UIApplication Host;
        private static readonly Queue<IExternalEventHandler> Pending = new Queue<IExternalEventHandler>();
        private static bool _running;
        private readonly IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public void Raise()
        {
            Pending.Enqueue(_handler);
            if (_running) return;
            _running = true;
            // The queue is drained before Raise returns, so code after Raise already sees the
            // handler's work; Revit runs the handler later, once the current command has returned
            // and Revit is idle.
            try
            {
                while (Pending.Count > 0) Pending.Dequeue().Execute(Host);
            }
            finally
            {
                _running = false;
                Pending.Clear();
            }
        }
    }

    public class UIControlledApplication
    {
        private readonly List<RibbonPanel> _panels = new List<RibbonPanel>();

        public List<RibbonPanel> GetRibbonPanels() => _panels.ToList();

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            if (_panels.Any(x => x.Name == panelName))
                throw new ArgumentException("A panel with this name already exists.");
            var panel = new RibbonPanel(panelName);
            _panels.Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            // Only PushButtonData is accepted; any other item data throws InvalidCastException,
            // whereas Revit also builds pulldown and split buttons.
            var item = new PushButton((PushButtonData) itemData);
            Items.Add(item);
            return item;
        }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public abstract class RibbonItem
    {
        public string ToolTip { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
        public System.Windows.Media.ImageSource Image { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data)
        {
            Data = data;
        }

        public PushButtonData Data { get; }
    }
}
