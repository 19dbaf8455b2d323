/*
 * Lists ordinary wall records from the database and offers a thickness option plus a certificates
 * link. It filters the records by material type and thickness. It creates wall types for the
 * selected records through the Revit external event, reading them from a separate source document.
 * Unlike the light walls flow, it adds no parameters, writes no type name and fills no
 * consumption.
 */
using Autodesk.Revit.DB;
using Db;
using Db.Entity;
using Lannevel.Model;
using Lannevel.Revit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace Lannevel.ViewModel
{
    public class WallsVm : BaseWallsVm<WallInfo>
    {
        public WallsVm(RModel model, MyEvent eEvent, CopyEvent copyEvent, MyDbContext ctx) :
            base(model, eEvent, copyEvent, ctx)
        {
        }


        protected override void SetInputOptions()
        {
            // Thickness values are made distinct but not sorted, so they appear in the order the
            // records were loaded.
            InputOptions = new System.Collections.ObjectModel.ObservableCollection<InputOption>(new InputOption[]
             {
                new SingleInputOption<string>
                {
                    InputType = InputType.WallThinckness,
                    Title = "Толщина перегородки, Мм",
                    SelectedItem = "",
                    Items = WallInfos.Select(x => x.WallThickness).Distinct().Select(x => x.ToString()).ToList()
                },
                new LinkInputOption
                {
                    Url = "https://vendor.example/files/certificates.pdf",
                    Title = "Сертификаты"
                }
             });
        }

        protected override void SetWallsInfos()
        {
            WallInfos = ctx.WallInfos.ToList();
            FilteredInfos = WallInfos;
        }


        public override void Filter(List<InputOption> inputOptions)
        {
            // Only string options with more than one item take part. An option with zero or one
            // item, or one this view model lacks, is dropped and places no constraint.
            var filters = inputOptions.Where(x => x is SingleInputOption<string>).Cast<SingleInputOption<string>>().Where(x => x.Items.Count > 1).ToList();
            var matType = filters.FirstOrDefault(x => x.InputType == InputType.MaterialType);
            var width = filters.FirstOrDefault(x => x.InputType == InputType.WallThinckness);

            // An empty or null selection skips that criterion. Otherwise the string forms must
            // match, so thickness 125 matches "125".
            FilteredInfos =
                WallInfos
                .Where(x => string.IsNullOrEmpty(matType?.SelectedItem) || (x.MaterialType.ToString() == matType.SelectedItem))
                .Where(x => string.IsNullOrEmpty(width?.SelectedItem) || x.WallThickness.ToString() == width.SelectedItem)
                .ToList();
        }

        public void Filter()
        {

        }


        protected override void CreateTypes()
        {
            // The selection comes from all records, including those hidden by the filter.
            var selectedTypes = WallInfos.Where(x => x.IsSelected).ToList();
            var types = new List<WallType>();
            var result = new StringBuilder();
            var tempDoc = model.GetWallsDocument();

            eEvent.SetAction(() =>
            {
                foreach (var item in selectedTypes)
                {
                    try
                    {
                        // A failure on one record is reported with its error in the summary, and
                        // the rest are still generated.
                        types.Add(model.GetType<WallType>(item, tempDoc));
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
            });
        }
    }
}
