/*
 * Loads light wall records from the database context, builds four filter options from the distinct
 * values found in those records, and narrows the list by the user's picks. Generation runs inside
 * the Revit external event: it adds parameters, builds a wall type for each selected record from a
 * separate source document, and writes the type name into a shared parameter. The follow-up
 * delegate closes that document, reports the result, and queues a second action on the same event.
 * That action fills material consumption for the walls of the open project.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Db;
using Db.Entity;
using Lannevel.Model;
using Lannevel.Revit;
using MicroMvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Lannevel.ViewModel
{
    public class LightWallsVm : BaseWallsVm<LightWallInfo>
    {
        /// <summary>
        /// The open project. Wall types are read from a separate source document, but consumption
        /// is filled in this one.
        /// </summary>
        private readonly Document _doc;
        private ConsumptionService _consumptionService;
        private ParametersService _parametersService;

        public RelayCommand RelayCommand { get; set; }

        public LightWallsVm(RModel model, MyEvent eEvent, CopyEvent copyEvent, MyDbContext ctx, Application app, Document doc) :
            base(model, eEvent, copyEvent, ctx)
        {
            _doc = doc;
            _parametersService = new ParametersService(app, doc, ctx);
            _consumptionService = new ConsumptionService(ctx);
        }

        protected override void SetInputOptions()
        {
            // Every item list is built from WallInfos, so the records must already be loaded
            // before this runs.
            InputOptions = new ObservableCollection<InputOption>(new InputOption[]
            {
                new SingleInputOption<string>
                {
                    // Each list holds distinct values sorted ascending. The thickness and noise
                    // lists are turned into strings, so the filter compares them as text.
                    InputType = InputType.WallThinckness,
                    Title = "Толщина перегородки, Мм",
                    SelectedItem = "",
                    Items = WallInfos.Select(x => x.WallThincnkness).Distinct().OrderBy(x => x).Select(x => x.ToString()).ToList()
                },
                new SingleInputOption<string>
                {
                    InputType = InputType.NoiseIndex,
                    Title = "Индекс изоляции воздушного шума, Rw, дБ",
                    SelectedItem = "",
                    Items = WallInfos.Select(x => x.NoiseIndex).Distinct().OrderBy(x => x).Select(x => x.ToString()).ToList()
                },
                new EiInputOption
                {
                    InputType = InputType.EI,
                    Title = "Предел огнестойкости, REI",
                    SelectedItem = null,
                    Items = WallInfos.Select(x => (double?)x.EI).OrderBy(x => x).Distinct().ToList()
                },
                new FireClassInputOption
                {
                    InputType = InputType.FireClass,
                    Title = "Класс пожарной опасности",
                    SelectedItem = null,
                    Items = WallInfos.Select(x => (double?)x.FireClass).Distinct().OrderBy(x => x).ToList()
                },
            });
        }

        protected override void SetWallsInfos()
        {
            WallInfos = ctx.LightWallInfos.ToList();
            FilteredInfos = WallInfos;
        }


        public override void Filter(List<InputOption> inputOptions)
        {
            var width = inputOptions.OfType<SingleInputOption<string>>().FirstOrDefault(x => x.InputType == InputType.WallThinckness);
            var noise = inputOptions.OfType<SingleInputOption<string>>().FirstOrDefault(x => x.InputType == InputType.NoiseIndex);
            var ei = inputOptions.OfType<EiInputOption>().FirstOrDefault(x => x.InputType == InputType.EI);
            var fireClass = inputOptions.OfType<FireClassInputOption>().FirstOrDefault(x => x.InputType == InputType.FireClass);

            // Each call starts again from the full WallInfos list rather than the previous result.
            // It expects all four options to be in the list passed in.
            FilteredInfos =
                WallInfos
                .Where(x => string.IsNullOrEmpty(width.SelectedItem) || (x.WallThincnkness.ToString() == width.SelectedItem))
                .Where(x => string.IsNullOrEmpty(noise.SelectedItem) || x.NoiseIndex.ToString() == noise.SelectedItem)
                .Where(x => ei.SelectedItem != null ? !ei.ShowGreater ? x.EI == ei.SelectedItem : x.EI >= ei.SelectedItem : true)
                .Where(x => fireClass.SelectedItem != null ? !fireClass.ShowGreater ? x.FireClass == fireClass.SelectedItem : x.FireClass >= fireClass.SelectedItem : true)
                .ToList();
        }

        protected override void CreateTypes()
        {
            // The selection is taken from all records, not only the filtered ones, so picks hidden
            // by the current filter are still generated.
            var selectedTypes = WallInfos.Where(x => x.IsSelected).ToList();
            var types = new List<WallType>();
            var result = new StringBuilder();
            var tempDoc = model.GetLightWallsDocument();

            eEvent.SetAction(() =>
            {
                // Runs once, before any type is built.
                _parametersService.AddParameters();

                foreach (var item in selectedTypes)
                {
                    try
                    {
                        var wt = model.GetType<WallType>(item, tempDoc);
                        // get_Parameter returns null when the type lacks this shared parameter.
                        // Set then throws, the catch reports it, and that type is left out of the
                        // list.
                        wt.get_Parameter(new Guid(BuiltInSharedParameters.RevitEntityTypeInfo.Id)).Set(wt.Name);
                        types.Add(wt);
                        result.AppendLine(item.TypeName);
                    }
                    catch (Exception e)
                    {
                        result.AppendLine($"{item.TypeName} — ошибка: {e.Message}");
                    }
                }
            }, "Генерация типоразмеров стен", () =>
            {
                // Closes the source document without saving.
                tempDoc.Close(false);
                if (selectedTypes.Count == 1 && types.Count == 1)
                {
                    model.Prompt(types[0]);
                }
                else
                {
                    MessageBox.Show($"Генерация завершена!\r\n\r\nСгенерированы типы:\r\n{result}", "LanneVel");
                }
                // Consumption is filled only after generation has finished, through a new action
                // on the same event.
                eEvent.SetAction(() => _consumptionService.FillConsumptions(model.GetWalls(_doc)), "MyEvent2");
            });
        }
    }

}
