/*
 * Binds to the Walls category the shared parameters whose GUIDs are listed in the database but not
 * yet present in the document. It compares the database GUIDs with the document's
 * SharedParameterElements. Only when some are missing does it read definitions from the bundled
 * shared parameter file. The application's shared parameter file setting is switched to that file
 * for the reading and set back afterwards. The caller must have a transaction open on the
 * document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Db;
using Lannevel.Model;

namespace Lannevel.Revit
{
    public class ParametersService
    {

        private readonly Application _app;
        private readonly Document _doc;
        private readonly MyDbContext _ctx;

        public ParametersService(Application app, Document doc, MyDbContext ctx)
        {
            _app = app;
            _doc = doc;
            _ctx = ctx;
        }

        /// <summary>
        ///     Add shared parameters
        /// </summary>
        public void AddParameters()
        {
            var existingParameters = GetExistingParameters().ToList();
            // Except yields distinct GUIDs, so duplicate database rows bind a parameter only once;
            // a malformed Guid string in the database throws FormatException here.
            var guidsNotExistsInDoc = GetGuidsFromDb().Except(existingParameters.Select(x => x.GuidValue)).ToList();

            if (!guidsNotExistsInDoc.Any())
                return;
            // The user's current setting is saved so the finally block can restore it even if
            // reading or binding throws.
            var curSharedSource = _app.SharedParametersFilename;
            _app.SharedParametersFilename = Path.Combine(Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location) ?? string.Empty,
                "res", "rvt", "Obvivel_2017.txt");
            var category = _doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls);
            // A single category set holding only Walls is shared by every binding created below.
            var cats = _doc.Application.Create.NewCategorySet();
            cats.Insert(category);
            try
            {
                var defFile = _app.OpenSharedParameterFile();
                var groups = defFile.Groups;
                foreach (DefinitionGroup group in groups)
                {
                    foreach (Definition definition in group.Definitions)
                    {
                        if (!(definition is ExternalDefinition externalDefinition)) continue;
                        if (guidsNotExistsInDoc.Contains(externalDefinition.GUID))
                        {
                            // New instance bindings go into the Geometry group. Definitions in the
                            // file that are absent from the database, or already in the document,
                            // are left alone.
                            var instanceBinding = _doc.Application.Create.NewInstanceBinding(cats);
                            _doc.ParameterBindings.Insert(externalDefinition,
                                instanceBinding, BuiltInParameterGroup.PG_GEOMETRY);
                        }

                        // This one GUID also gets a type binding attempt on Walls, whether or not
                        // it was in the missing list. That happens only when the loop runs, that
                        // is, when at least one GUID was missing.
                        if (externalDefinition.GUID != Guid.Parse(BuiltInSharedParameters.RevitEntityTypeInfo.Id))
                            continue;
                        var typeBinding = _doc.Application.Create.NewTypeBinding(cats);
                        _doc.ParameterBindings.Insert(
                            externalDefinition,
                            typeBinding, BuiltInParameterGroup.PG_GEOMETRY);
                    }
                }
            }
            finally
            {
                _app.SharedParametersFilename = curSharedSource;
            }
        }

        /// <summary>
        ///     Parameters existing in doc
        /// </summary>
        private IEnumerable<SharedParameterElement> GetExistingParameters()
        {
            // Filtering by database GUIDs keeps unrelated shared parameters out of the comparison;
            // the query stays deferred until AddParameters calls ToList.
            var guids = GetGuidsFromDb();
            return new FilteredElementCollector(_doc).WhereElementIsNotElementType()
                .OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>()
                .Where(x => guids.Contains(x.GuidValue));
        }

        /// <summary>
        ///     Get parameters guids from bd
        /// </summary>
        private List<Guid> GetGuidsFromDb()
        {
            return _ctx.Parameters.Select(x => Guid.Parse(x.Guid)).ToList();
        }
    }
}
