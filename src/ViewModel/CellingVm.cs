/*
 * Drives the ceiling configurator: it loads floor slab entries and ceiling constructions from the
 * database, lets the user pick a slab base plus ceiling type, insulation thickness and sheet count
 * through four single-choice options, and shows slabs filtered by base with a noise index that
 * follows the sheet count. Each option's own handler adjusts dependent options, then a shared
 * handler refilters. Creating types runs through the model event on a ceiling template document.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Db;
using Db.Entity;
using Lannevel.Model;
using Lannevel.Revit;
using MicroMvvm;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Data;

namespace Lannevel.ViewModel
{
    public class CellingVm : ViewModelBase
    {
        private readonly CopyEvent copyEvent;
        private readonly MyEvent eEvent;
        private readonly List<FloorInfo> floorInfos;
        private readonly List<CellingInfo> cellingInfos;
        private readonly RModel model;
        /// <summary>
        /// The type, thickness and sheet-count options are fields because their handlers and
        /// CreateTypes read each other's selections.
        /// </summary>
        private SingleInputOption<string> ceilingTypeOption;
        private SingleInputOption<string> isolationThicknessOption;
        private SingleInputOption<string> sheetsCountOption;

        public CellingVm(RModel model, MyEvent eEvent, CopyEvent copyEvent, MyDbContext ctx)
        {
            this.model = model;
            this.eEvent = eEvent;
            this.copyEvent = copyEvent;
            floorInfos = ctx.FloorInfos.ToList();
            // NoiseIndexView is the value shown and written to the model; it starts as the base
            // index and is switched to NoiseIndex1 or NoiseIndex2 by the sheet-count option.
            floorInfos.ForEach(x => x.NoiseIndexView = x.NoiseIndex);
            cellingInfos = ctx.CellingInfos.ToList();

            // Both the filtered list and the collection view start over every slab entry.
            FilteredInfos = floorInfos;
            WallTypeInfos = CollectionViewSource.GetDefaultView(floorInfos);

            InputOptions = new ObservableCollection<InputOption>();

            var baseOption = new SingleInputOption<string>
            {
                InputType = InputType.MaterialType,
                Title = "Основа потолка",
                SelectedItem = "",
                Items = floorInfos.Select(x => x.Name).Distinct().Select(x => x.ToString()).ToList()
            };
            // Clearing a base choice deselects every slab entry with that name so stale picks are
            // not created later.
            baseOption.SelectionCleared += (sender, s) =>
            {
                foreach (var wall in floorInfos.Where(x => x.Name == s))
                    wall.IsSelected = false;
            };
            // Ceiling type names come from the ceiling constructions, de-duplicated.
            ceilingTypeOption = new SingleInputOption<string>
            {
                InputType = InputType.WallThinckness,
                Title = "Тип потолка",
                SelectedItem = "",
                Items = cellingInfos.Select(x => x.Name).Distinct().Select(x => x.ToString()).ToList()
            };
            // Thickness and sheet-count options stay disabled until a ceiling type is chosen.
            isolationThicknessOption = new SingleInputOption<string>
            {
                InputType = InputType.WallThinckness,
                Title = "Толщина изоляции",
                SelectedItem = "",
                IsEnabled = false,
                Items = cellingInfos.Select(x => x.IsolationThickness).Distinct().Select(x => x.ToString()).ToList()
            };
            sheetsCountOption = new SingleInputOption<string>
            {
                InputType = InputType.WallThinckness,
                Title = "Количество листов",
                SelectedItem = "",
                IsEnabled = false,
                Items = new List<string> { 1.ToString(), 2.ToString() }
            };
            // Example: choosing "2" sets each slab's shown index to its NoiseIndex2. Any other
            // value resets the selection to "1".
            sheetsCountOption.SelectionChanged += (sender, args) =>
            {
                switch (sheetsCountOption.SelectedItem)
                {
                    case "1":
                        floorInfos.ForEach(x => x.NoiseIndexView = x.NoiseIndex1);
                        break;
                    case "2":
                        floorInfos.ForEach(x => x.NoiseIndexView = x.NoiseIndex2);
                        break;
                    default:
                        {
                            sheetsCountOption.SelectedItem = 1.ToString();
                            break;
                        }
                }
                RaisePropertyChanged("InputOptions");
            };
            isolationThicknessOption.SelectionChanged += (sender, args) =>
            {
                // An empty thickness is replaced by the first distinct thickness among the ceiling
                // constructions.
                if (isolationThicknessOption.SelectedItem == "")
                {
                    isolationThicknessOption.SelectedItem = cellingInfos.Select(x => x.IsolationThickness.ToString()).Distinct().First();
                }

                RaisePropertyChanged("InputOptions");
            };
            // Clearing the ceiling type disables and empties the dependent options and restores
            // the base index; choosing one enables them with the first thickness, one sheet and
            // NoiseIndex1.
            ceilingTypeOption.SelectionChanged += (sender, args) =>
            {
                if (ceilingTypeOption.SelectedItem == "")
                {
                    isolationThicknessOption.IsEnabled = false;
                    isolationThicknessOption.SelectedItem = "";
                    sheetsCountOption.IsEnabled = false;
                    sheetsCountOption.SelectedItem = "";
                    floorInfos.ForEach(x => x.NoiseIndexView = x.NoiseIndex);
                }
                else
                {
                    isolationThicknessOption.IsEnabled = true;
                    isolationThicknessOption.SelectedItem = cellingInfos.Select(x => x.IsolationThickness.ToString()).FirstOrDefault();
                    sheetsCountOption.IsEnabled = true;
                    sheetsCountOption.SelectedItem = 1.ToString();
                    floorInfos.ForEach(x => x.NoiseIndexView = x.NoiseIndex1);
                }

                // For this one named ceiling type the sheet count stays locked at the value just
                // set.
                if (ceilingTypeOption.SelectedItem == "Подвесной потолок с применением крупноформатных звукопоглощающих плит КНАУФ-Акустика П127 ")
                {
                    sheetsCountOption.IsEnabled = false;
                }
                RaisePropertyChanged("InputOptions");
            };
            InputOptions.Add(baseOption);
            InputOptions.Add(ceilingTypeOption);
            InputOptions.Add(isolationThicknessOption);
            InputOptions.Add(sheetsCountOption);
            // Registered after each option's own handler, so Filter sees the adjusted selections
            // when handlers run in subscription order.
            foreach (var vm in InputOptions.OfType<SingleInputOption<string>>())
            {
                vm.SelectionChanged += (sender, args) => Filter();
            }

            CreateTypesCmd = new RelayCommand(CreateTypes, () => true);
            CopyScheduleCmd = new RelayCommand(CopySchedule, () => true);
        }



        public ObservableCollection<InputOption> InputOptions { get; set; }
        public ICollectionView WallTypeInfos { get; set; }

        private List<FloorInfo> _filteredInfos = new List<FloorInfo>();

        public List<FloorInfo> FilteredInfos
        {
            get { return _filteredInfos; }
            set
            {
                _filteredInfos = value;
                RaisePropertyChanged("FilteredInfos");
            }
        }


        public void Filter()
        {
            // Only options with more than one item take part, so an option with a single choice
            // never filters.
            var options = InputOptions.Where(x => x is SingleInputOption<string>).Cast<SingleInputOption<string>>().Where(x => x.Items.Count > 1).ToList();
            WallTypeInfos.Filter = null;
            var matType = options.FirstOrDefault(x => x.InputType == InputType.MaterialType);

            // Selected slabs outside the chosen base are deselected, keeping the selection a
            // subset of what is shown; with no base chosen all are shown and all stay selected.
            foreach (var wall in floorInfos.Where(x => !string.IsNullOrEmpty(matType?.SelectedItem) && x.Name != matType.SelectedItem && x.IsSelected))
                wall.IsSelected = false;
            // An empty base choice, or a base option dropped for having one item, shows all slabs;
            // otherwise only those whose name equals it.
            FilteredInfos = floorInfos.Where(x => string.IsNullOrEmpty(matType?.SelectedItem) || x.Name.ToString() == matType.SelectedItem).ToList();
        }



        public RelayCommand CreateTypesCmd { get; set; }

        private void CreateTypes()
        {
            // Selection is captured now; the action below runs later, when the model event fires.
            var selectedTypes = floorInfos.Where(x => x.IsSelected).ToList();
            var types = new List<ElementType>();
            var result = new StringBuilder();
            var tempDoc = model.GetCeilingDocument();
            eEvent.SetAction(() =>
            {
                foreach (var t in selectedTypes)
                {
                    try
                    {
                        // A slab type is made for each selected entry.
                        var slabType = model.GetType<ElementType>(t, tempDoc);
                        types.Add(slabType);

                        // The ceiling construction must match the chosen type name, thickness and
                        // sheet count as strings; without a match only the slab type is made.
                        var cellingInfo = cellingInfos.FirstOrDefault(x => x.Name == ceilingTypeOption.SelectedItem
                                                                            && x.IsolationThickness.ToString() == isolationThicknessOption.SelectedItem
                                                                            && x.SheetsCount.ToString() == sheetsCountOption.SelectedItem);
                        if (cellingInfo != null)
                        {
                            var ceilingType = model.GetType<CeilingType>(cellingInfo, tempDoc);
                            // Example: slab type "ADSK_Перекрытие_Плита_200" gives the ceiling
                            // type name its own name followed by "_200".
                            ceilingType.Name = ceilingType.Name + "_" + slabType.Name.Replace("ADSK_Перекрытие_Плита_", string.Empty);
                            var par = ceilingType.LookupParameter("Индекс изоляции воздушного шума");
                            // The parameter is set only if the type has it; the shown index is
                            // cast to int.
                            par?.Set((int)t.NoiseIndexView);
                            types.Add(ceilingType);
                            result.AppendLine(ceilingType.Name);
                        }
                        result.AppendLine(slabType.Name);
                    }
                    catch (Exception e)
                    {
                        // A failure for one entry empties the collected list, is reported with its
                        // error and moves on to the next entry; names already added stay.
                        types.Clear();
                        result.AppendLine($"{t.TypeName} — ошибка: {e.Message}");
                    }
                }
            }, "Генерация типоразмеров стен", () =>
            {
                // After the action the template document is closed without saving, then the
                // created type names are reported.
                tempDoc.Close(false);
                MessageBox.Show($"Генерация завершена!\r\n\r\nСгенерированы типы:\r\n{result}", "Acoustic Configurator");
            }, null);
        }

        public RelayCommand CopyScheduleCmd { get; set; }

        private void CopySchedule()
        {
            // Same flow as the base view model, but the template comes from the ceiling document.
            var tempDoc = model.GetCeilingDocument();
            copyEvent.SetAction(tempDoc, (sD, tD) =>
            {
                model.CopySchedule(sD, tD);
            }, "Генерация спецификации", "Генерация спецификации завершена!", true);
        }
    }
}
