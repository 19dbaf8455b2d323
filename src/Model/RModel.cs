/*
 * Gives the add-in's commands one place to reach the active Revit document, the bundled .rvt
 * source files and the database. The constructor builds four source file paths beside the assembly
 * for the running Revit version. Callers open one of these files, copy types, schedules or
 * drafting views from it into the active document, and then close it. Types are looked up by name
 * in the active document first and copied only when absent. CopyType and CopySchedule open no
 * transaction, so callers must have one open on the target document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Db;
using Db.Entity;
using Microsoft.EntityFrameworkCore;


namespace Lannevel.Model
{
    public class RModel
    {
        private readonly UIApplication uiApp;
        private readonly UIDocument uiDoc;
        private readonly Document doc;
        private readonly string lightWallsPath;
        private readonly string wallsPath;
        private readonly string ceilingPath;
        private readonly string draftingPath;
        /// <summary>
        /// Database context created per instance; only CreateFilters reads from it.
        /// </summary>
        private MyDbContext db;

        private readonly string resPath = Path.Combine(Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location), "res");

        public RModel(UIApplication uiApp)
        {
            this.uiApp = uiApp;
            uiDoc = uiApp.ActiveUIDocument;
            doc = uiDoc.Document;
            db = new MyDbContext();

            // Each path is res/rvt/<name>_<version>.rvt beside the assembly, so Revit with
            // VersionNumber "2020" gets light_walls_2020.rvt; if that file is missing, the
            // matching Get...Document call fails.
            lightWallsPath = Path.Combine(Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location),
                "res", "rvt", "light_walls_"+uiApp.Application.VersionNumber+".rvt");
            wallsPath = Path.Combine(Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location),
                "res", "rvt", "walls_"+uiApp.Application.VersionNumber+".rvt");
            ceilingPath = Path.Combine(Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location),
                "res", "rvt", "ceiling_"+uiApp.Application.VersionNumber+".rvt");
            draftingPath = Path.Combine(Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location),
                "res", "rvt", "draftings_"+uiApp.Application.VersionNumber+".rvt");
        }

        /// <summary>
        ///     Get existing type or copy from source document
        /// </summary>
        public T GetType<T>(BaseEntity info, Document sourceDoc)
            where T : Element
        {
            // A name match in the active document wins, so repeat calls reuse the earlier copy
            // instead of adding duplicates. Only a miss copies from sourceDoc, and that copy needs
            // an open transaction on doc.
            var type = FindType<T>(info);
            if (type == null) type = CopyType<T>(sourceDoc, doc, info.TypeName);
            return type;
        }

        /// <summary>
        ///     Find type by typename
        /// </summary>
        private T FindType<T>(BaseEntity info)
            where T : Element
        {
            // Uses an exact, case-sensitive comparison against the trimmed TypeName, the name
            // CopyType copies; if several elements of T share the name, the first one collected
            // is returned.
            var typeName = info.TypeName.Trim();
            return new FilteredElementCollector(doc)
                .OfClass(typeof(T)).Cast<T>()
                .FirstOrDefault(x => x.Name == typeName);
        }

        /// <summary>
        ///     Prompt placing element symbol
        /// </summary>
        /// <param name="type"></param>
        public void Prompt(ElementType type)
        {
            // Revit only queues this request, and placement starts after the current command or
            // external event returns, so code after this call runs before the user places
            // anything.
            uiApp.ActiveUIDocument.PostRequestForElementTypePlacement(type);
        }

        /// <summary>
        ///     Open document with light walls 
        /// </summary>
        public Document GetLightWallsDocument()
        {
            // Each call opens the file again, and the caller owns the returned document and must
            // close it, as CopyEvent.Execute does with Close(false).
            return uiApp.Application.OpenDocumentFile(lightWallsPath);
        }

        /// <summary>
        ///     Open document with walls 
        /// </summary>
        public Document GetWallsDocument()
        {
            return uiApp.Application.OpenDocumentFile(wallsPath);
        }

        /// <summary>
        ///     Open document with ceilings 
        /// </summary>
        public Document GetCeilingDocument()
        {
            return uiApp.Application.OpenDocumentFile(ceilingPath);
        }

        /// <summary>
        ///     Open document with drafting views 
        /// </summary>
        public Document GetDraftingDocument()
        {
            return uiApp.Application.OpenDocumentFile(draftingPath);
        }

        /// <summary>
        ///     Copy schedules from soruce document to targer document
        /// </summary>
        /// <param name="sourceDoc"></param>
        /// <param name="targetDoc"></param>
        public void CopySchedule(Document sourceDoc, Document targetDoc)
        {
            // Takes only schedule instances and leaves out any whose name contains the fixed
            // substring. All remaining schedules are copied in one call with the identity
            // transform and default paste options.
            var ids = new FilteredElementCollector(sourceDoc)
                .OfClass(typeof(ViewSchedule)).WhereElementIsNotElementType()
                .Where(x => !x.Name.Contains("заполнение"))
                .Select(x => x.Id).ToList();
            var options = new CopyPasteOptions();
            options.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            ElementTransformUtils.CopyElements(sourceDoc, ids, targetDoc,
                Transform.Identity, options);
        }

        /// <summary>
        ///     Copy drafting view from sourceDoc to targetDoc
        /// </summary>
        /// <param name="draftingViewInfos"></param>
        /// <param name="sourceDoc"></param>
        /// <param name="targetDoc"></param>
        public void CopyDraftingViews(IEnumerable<DraftingViewInfo> draftingViewInfos,
            Document sourceDoc, Document targetDoc)
        {
            // Each FullName becomes a pattern with its dots escaped, followed by a space or a dot.
            // For "2.1" this gives 2\.1[ .].*, which matches "2.1 Node" and "2.1.3" but not
            // "2.10". Only dots are escaped, and IsMatch searches anywhere in the name, so "12.1
            // x" matches too.
            var regexes = draftingViewInfos.Select(x =>
                new Regex($"{x.FullName.Replace(".", "\\.")}[ .].*")).ToList();

            List<ViewDrafting> views = new FilteredElementCollector(sourceDoc)
                .OfClass(typeof(ViewDrafting))
                .WhereElementIsNotElementType()
                .ToElements().Cast<ViewDrafting>()
                .Where(x =>
                regexes.Any(regex =>
                    regex.IsMatch(x.Name))).ToList();

            DuplicateViewUtils.DuplicateDraftingViews(sourceDoc, views, targetDoc);
        }

        /// <summary>
        ///     Find walls that contains our walls
        /// </summary>
        /// <param name="doc"></param>
        public IList<Element> GetWalls(Document doc)
        {
            // The doc parameter hides the field, so walls can be collected from any document,
            // while the names still come from this instance's database context.
            List<ElementFilter> filters = CreateFilters();

            // A wall instance passes when its type name equals any database name, because each
            // name becomes one filter and the OR filter accepts a match on any of them.
            IList<Element> walls =
                new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .OfCategory(BuiltInCategory.OST_Walls)
                .WherePasses(new LogicalOrFilter(filters))
                .ToElements();
            return walls;
        }

        /// <summary>
        ///     Create filters by wall name
        /// </summary>
        private List<ElementFilter> CreateFilters()
        {
            // Runs a database query on every call and uses the names as stored, with no trimming.
            List<string> wallNames = db.LightWallInfos.Select(x => x.TypeName).ToList();

            // Compares the SYMBOL_NAME_PARAM value with FilterStringEquals and the case-sensitive
            // flag set, so "Wall A" does not match "wall a".
            List<ElementFilter> filters = wallNames
                .Select(wallName => new
                    ElementParameterFilter(new FilterStringRule(
                        new ParameterValueProvider(new ElementId(BuiltInParameter.SYMBOL_NAME_PARAM)),
                        new FilterStringEquals(), wallName, true)))
                .Cast<ElementFilter>().ToList();

            return filters;
        }

        /// <summary>
        ///     Copy type from source document to target document
        /// </summary>
        /// <param name="sourceDoc"></param>
        /// <param name="targetDoc"></param>
        /// <param name="typeName"></param>
        private T CopyType<T>(Document sourceDoc, Document targetDoc, string typeName)
            where T : Element
        {
            // Like FindType, this method trims the name before matching it in the source
            // document.
            typeName = typeName.Trim();
            var ids = new FilteredElementCollector(sourceDoc)
                .OfClass(typeof(T)).Cast<T>()
                .Where(x => x.Name == typeName)
                .Select(x => x.Id).ToList();

            var options = new CopyPasteOptions();
            options.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            // Copies every source type with that name but returns only the first copied id; if
            // nothing is copied, First throws InvalidOperationException.
            var copiedIds = ElementTransformUtils.CopyElements(sourceDoc, ids, targetDoc,
                Transform.Identity, options);
            return (T) targetDoc.GetElement(copiedIds.First());
        }
    }
}
