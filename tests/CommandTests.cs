/*
 * xUnit tests that run the add-in's commands and services against the Revit stub and check what
 * they leave in the model. Each test gets a fresh Application, Document and UIApplication from the
 * constructor. Model content is built inside Transactions, and commands go through Run. The tests
 * then assert parameter values, copied elements, bindings and whether a transaction was left open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Db.Entity;
using Lannevel.Model;
using Lannevel.Revit;
using Xunit;

namespace LanneVel.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// These shared parameters are read by GUID, so get_Parameter(Guid) finds them only when a
        /// binding reaches the element's category and kind (instance or type).
        /// </summary>
        private static readonly Guid Pn = Guid.Parse("5b0e1c2a-7f3d-4c1e-9a2b-000000000001");
        private static readonly Guid Ps = Guid.Parse("5b0e1c2a-7f3d-4c1e-9a2b-000000000002");
        private static readonly Guid Screws = Guid.Parse("5b0e1c2a-7f3d-4c1e-9a2b-000000000004");
        private readonly Application _app = new Application("2020");
        private readonly Document _doc;
        private readonly UIApplication _uiApp;

        public CommandTests()
        {
            _doc = new Document(_app);
            _uiApp = new UIApplication(_app) { ActiveUIDocument = new UIDocument(_doc) };
        }

        /// <summary>
        /// Reuses a wall type of exactly the given name or creates one, so walls added with the
        /// same name share one WallType. Creating elements changes the document, hence the
        /// transaction.
        /// </summary>
        private Wall AddWall(string typeName, double heightMm)
        {
            using (var t = new Transaction(_doc, "setup"))
            {
                t.Start();
                var type = new FilteredElementCollector(_doc).OfClass(typeof(WallType)).Cast<WallType>()
                    .FirstOrDefault(x => x.Name == typeName) ?? new WallType(_doc, typeName);
                // The height is given in millimetres and converted with ToInternal before the Wall
                // stores it as its unconnected height.
                var wall = new Wall(type, heightMm.ToInternal());
                t.Commit();
                return wall;
            }
        }

        private Result Run(IExternalCommand command, out string message)
        {
            // Starts as null so a test can tell whether the command set a message.
            message = null;
            return command.Execute(new ExternalCommandData { Application = _uiApp }, ref message, new ElementSet());
        }

        [Fact]
        public void ConsumptionCmdBindsParametersAndFillsValuesByHeightStep()
        {
            var low = AddWall("LV_Перегородка_100", 2800);
            var high = AddWall("LV_Перегородка_100", 3200);
            var other = AddWall("Чужой тип", 3000);

            Assert.Equal(Result.Succeeded, Run(new ConsumptionCmd(), out _));

            // ToM turns the stored internal length into metres, and 6 is the number of decimal
            // places compared. At 2800 mm the wall gets 2.4 m of Pn, 34 screws and no Ps; at 3200
            // mm it gets 4.1 m of Ps and 51 screws.
            Assert.Equal(2.4, low.get_Parameter(Pn).AsDouble().ToM(), 6);
            Assert.Equal(34, low.get_Parameter(Screws).AsDouble());
            Assert.Equal(0, low.get_Parameter(Ps).AsDouble());
            Assert.Equal(4.1, high.get_Parameter(Ps).AsDouble().ToM(), 6);
            Assert.Equal(51, high.get_Parameter(Screws).AsDouble());
            // get_Parameter must be non-null here or AsDouble would throw, so the wall of an
            // unrelated type has the bound parameter with no value filled.
            Assert.Equal(0, other.get_Parameter(Screws).AsDouble());
            var typeInfo = new Guid(BuiltInSharedParameters.RevitEntityTypeInfo.Id);
            // A type-bound parameter is reached only through the WallType, never through the wall
            // instance, as DefinitionsFor separates instance and type bindings.
            Assert.Null(low.get_Parameter(typeInfo));
            Assert.NotNull(low.WallType.get_Parameter(typeInfo));
        }

        [Fact]
        public void ConsumptionCmdKeepsBoundParametersWhenFillingFailsAndRollsBackValues()
        {
            var wall = AddWall("LV_Перегородка_100", 2800);
            using (var t = new Transaction(_doc, "bind"))
            {
                // Binding Screws to wall types first makes the command's own Insert for that GUID
                // return false, so the wall instances never get a Screws parameter.
                t.Start();
                // The screws parameter is already bound to wall types, so the walls lack it.
                _app.SharedParametersFilename = Path.Combine(Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().Location), "res", "rvt", "Obvivel_2017.txt");
                var screws = _app.OpenSharedParameterFile().Groups[0].Definitions
                    .Cast<ExternalDefinition>().Single(x => x.GUID == Screws);
                var cats = _app.Create.NewCategorySet();
                cats.Insert(_doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls));
                _doc.ParameterBindings.Insert(screws, _app.Create.NewTypeBinding(cats), BuiltInParameterGroup.PG_GEOMETRY);
                t.Commit();
            }

            // Filling fails, and the command reports Failed with a message.
            Assert.Equal(Result.Failed, Run(new ConsumptionCmd(), out var message));

            Assert.False(string.IsNullOrEmpty(message));
            // The Pn binding made during the run is still there while its value is back to 0, and
            // no transaction is left open.
            Assert.NotNull(wall.get_Parameter(Pn));
            Assert.Equal(0, wall.get_Parameter(Pn).AsDouble());
            Assert.False(_doc.IsModifiable);
        }

        [Fact]
        public void ConsumptionServiceGivesWallsAboveEveryHeightTheHighestStepAndThrowsOnUnknownTypes()
        {
            // At 5000 mm the wall is above every height step and gets the highest step's 51
            // screws, the same as the 3200 mm wall.
            var aboveAll = AddWall("LV_Перегородка_100", 5000);
            Assert.Equal(Result.Succeeded, Run(new ConsumptionCmd(), out _));
            Assert.Equal(51, aboveAll.get_Parameter(Screws).AsDouble());

            var unknown = AddWall("Чужой тип", 3000);
            using (var t = new Transaction(_doc, "fill"))
            {
                t.Start();
                // Called directly on a wall of an unrecognised type, the service throws. The
                // transaction is then rolled back so the document is not left open.
                Assert.ThrowsAny<Exception>(() =>
                    new ConsumptionService(new Db.MyDbContext()).FillConsumptions(new List<Element> { unknown }));
                t.RollBack();
            }
        }

        [Fact]
        public void RModelCopiesSchedulesExceptFillingOnesAndDraftingViewsMatchingTheirNumber()
        {
            var source = new Document(_app);
            using (var t = new Transaction(source, "source"))
            {
                t.Start();
                // Only "Спецификация стен" is expected in the target; the schedule whose name
                // contains "заполнение" is skipped.
                new ViewSchedule(source, "Спецификация стен");
                new ViewSchedule(source, "Ведомость заполнение проёмов");
                // With FullNames "1.1" and "2.1" the expected copies are "1.1 Узел" and "2.1.3".
                // "1.10 Узел" must not match "1.1", and a view named exactly "2.1" is not copied.
                foreach (var name in new[] { "1.1 Узел", "1.10 Узел", "2.1.3", "2.1" })
                    new ViewDrafting(source, name);
                t.Commit();
            }
            var model = new RModel(_uiApp);
            using (var t = new Transaction(_doc, "copy"))
            {
                t.Start();
                model.CopySchedule(source, _doc);
                t.Commit();
            }
            // Called after the transaction has committed, with no transaction open.
            model.CopyDraftingViews(new[] { new DraftingViewInfo { FullName = "1.1" }, new DraftingViewInfo { FullName = "2.1" } },
                source, _doc);

            Assert.Equal(new[] { "Спецификация стен" },
                new FilteredElementCollector(_doc).OfClass(typeof(ViewSchedule)).Select(x => x.Name));
            Assert.Equal(new[] { "1.1 Узел", "2.1.3" },
                new FilteredElementCollector(_doc).OfClass(typeof(ViewDrafting)).Select(x => x.Name).OrderBy(x => x));
        }

        [Fact]
        public void RModelGetTypeCopiesMissingTypesAndKeepsDestinationTypesOnDuplicateNames()
        {
            var source = new Document(_app);
            using (var t = new Transaction(source, "source"))
            {
                t.Start();
                new WallType(source, "LV_Стена_Блок_200");
                t.Commit();
            }
            var model = new RModel(_uiApp);
            using (var t = new Transaction(_doc, "copy"))
            {
                t.Start();
                var copied = model.GetType<WallType>(new WallInfo { TypeName = "LV_Стена_Блок_200" }, source);
                // The padded name misses in the model, and its trimmed copy clashes with the first one.
                var again = model.GetType<WallType>(new WallInfo { TypeName = "LV_Стена_Блок_200 " }, source);
                t.Commit();
                // The first call copies the type from source into the model, so its Document is
                // the target.
                Assert.Same(_doc, copied.Document);
                Assert.Same(copied, again);
            }
            // The trailing-space lookup reuses the existing type rather than adding a second one.
            Assert.Single(new FilteredElementCollector(_doc).OfClass(typeof(WallType)));
        }

        [Fact]
        public void ParametersServiceBindsOnlyMissingGuidsAndRestoresTheFileSetting()
        {
            _app.SharedParametersFilename = "user.txt";
            using (var t = new Transaction(_doc, "p"))
            {
                t.Start();
                new ParametersService(_app, _doc, new Db.MyDbContext()).AddParameters();
                // The first run binds five parameters. The second run binds nothing new, so the
                // bindings and SharedParameterElements both stay at five.
                Assert.Equal(5, _doc.ParameterBindings.Size);
                new ParametersService(_app, _doc, new Db.MyDbContext()).AddParameters();
                t.Commit();
            }
            Assert.Equal(5, new FilteredElementCollector(_doc).OfClass(typeof(SharedParameterElement)).Count());
            // The service switches the shared-parameter file while it works, and this checks the
            // user's setting is restored afterwards.
            Assert.Equal("user.txt", _app.SharedParametersFilename);
        }

        [Fact]
        public void TestCmdReadsTypeParametersOfPlacedWalls()
        {
            AddWall("LV_Перегородка_100", 3000);
            Assert.Equal(Result.Succeeded, Run(new TestCmd(), out var message));
            // A successful run leaves the message unset.
            Assert.Null(message);
        }

        [Fact]
        public void MyEventUsesTheDocumentActiveAtExecuteAndRunsPostActionAfterCommit()
        {
            var handler = new MyEvent();
            bool? openInAction = null, openInPost = null;
            // Both flags are set by the time SetAction returns. The action runs inside an open
            // transaction, and the post action runs after it commits.
            handler.SetAction(() => openInAction = _doc.IsModifiable, "t", () => openInPost = _doc.IsModifiable);
            Assert.True(openInAction);
            Assert.False(openInPost);
        }

        [Fact]
        public void DoubleExtConvertsUnitsAndFormatsFireRatings()
        {
            // One metre converted to internal units and back to millimetres gives 1000.
            Assert.Equal(1000, 1.0.ToInternal(DisplayUnitType.DUT_METERS).ToMm(), 6);
            Assert.Equal("EI60", 60.0.ToEi());
            Assert.Equal("E90I30", 90.3.ToEi());
            Assert.Equal("К1 (50)", 1.5.ToFireClass());
            // 1.5 gives "К1 (50)", and a negative value gives "Нет данных".
            Assert.Equal("Нет данных", (-1.0).ToFireClass());
        }
    }
}
