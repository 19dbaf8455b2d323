/*
 * Drives a combined wall-selection screen that wraps LightWallsVm and WallsVm and switches between
 * them through one wall-type option. Whichever sub-model is active, as tracked by IsLightWalls,
 * receives the shared InputOptions list when filtering and handles the create-types and
 * copy-schedule commands. Separately, it loads every DraftingViewInfo from the database once. It
 * narrows them by the walls selected in both sub-models and by two drafting search options, then
 * queues the copying of the selected drafting views through CopyEvent. The screen starts in
 * light-wall mode because the constructor calls SetLightsInputOptions.
 */
using Autodesk.Revit.DB;
using Db;
using Db.Entity;
using Lannevel.Model;
using Lannevel.Revit;
using MicroMvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;

namespace Lannevel.ViewModel
{
    public class CombinedWallsVm : ViewModelBase
    {
        private readonly CopyEvent _copyEvent;
        private readonly MyDbContext _ctx;
        private readonly RModel _model;
        private List<DraftingViewInfo> _filteredDraftingViewInfos;

        /// <summary>
        /// Sits first in InputOptions in both modes; its items are the fixed light-wall entry
        /// followed by each distinct material type found in WallsVm.WallInfos.
        /// </summary>
        private readonly SingleInputOption<string> wallTypeOption;

        public CombinedWallsVm(LightWallsVm lightWallsVm, WallsVm wallsVm, RModel model, CopyEvent copyEvent, MyDbContext ctx)
        {
            _model = model;
            _copyEvent = copyEvent;
            _ctx = ctx;
            LightWallsVm = lightWallsVm;
            WallsVm = wallsVm;

            // Filter is hooked to the options of both sub-models, not just the active one, so a
            // change in a hidden option also reruns Filter, which then filters only the active
            // sub-model.
            var inputOptions = LightWallsVm.InputOptions.ToList();
            inputOptions.AddRange(wallsVm.InputOptions.ToList());
            foreach (var baseOption in inputOptions
                .Where(x => x is SingleInputOption<string> || x is EiInputOption || x is FireClassInputOption))
                baseOption.PropertyChanged += (sender, args) => Filter();

            // The hard-coded first item selects light-wall mode; any other item, taken from the
            // material types, selects WallsVm mode in WallTypeOptionOnPropertyChanged.
            var items = new List<string> { "Каркасно-обшивные перегородки" };
            items.AddRange(wallsVm.WallInfos.Select(x => x.MaterialType).Distinct().Select(x => x.ToString()).ToList());
            wallTypeOption = new SingleInputOption<string>
            {
                InputType = InputType.MaterialType,
                Title = "Тип перегородки",
                SelectedItem = "Каркасно-обшивные перегородки",
                Items = items
            };

            wallTypeOption.PropertyChanged += WallTypeOptionOnPropertyChanged;
            InputOptions = new ObservableCollection<InputOption> { wallTypeOption };

            OpenLinksCmd = new RelayCommand(OpenLinks, () => true);
            CreateTypesCmd = new RelayCommand(CreateTypes, () => true);
            CopyScheduleCmd = new RelayCommand(CopySchedule, () => true);
            CheckCmd = new RelayCommand(FilterDraftings, () => true);
            SelectedDraftingCmd = new RelayCommand(() =>
            {
                RaisePropertyChanged(nameof(SelectedDraftingsCount));
                RaisePropertyChanged(nameof(AllDraftingsCount));
            }, () => true);

            // Matches the option's initial SelectedItem, so the screen opens on the light-wall
            // options.
            SetLightsInputOptions();

            // The predicate reads FilteredDraftingViewInfos only when queried, so it is enough
            // that the list is assigned below before the command is first checked.
            CreateDraftingsCmd = new RelayCommand(CreateDraftings, () => FilteredDraftingViewInfos.Any());
            DropSelectionCmd = new RelayCommand(DropSelection, () => true);

            // Loaded once; later filters pick from this list, and FilteredDraftingViewInfos starts
            // as the same list instance. The search option items are built from the full list, so
            // they do not shrink as filtering proceeds.
            AllDraftingViewInfos = _ctx.DraftingViewInfos.ToList();
            FilteredDraftingViewInfos = AllDraftingViewInfos;
            DraftingInputOptions = new ObservableCollection<InputOption>
            {
                new SingleInputOption<string>
                {
                    InputType = InputType.DraftingViewType,
                    Title = "Поиск по типу узла",
                    SelectedItem = "",
                    Items = FilteredDraftingViewInfos.Select(x => x.TypeName).Distinct().ToList()
                },
                new SingleInputOption<string>
                {
                    InputType = InputType.DraftingViewName,
                    Title = "Поиск по наименованию узла",
                    SelectedItem = "",
                    Items = FilteredDraftingViewInfos.Select(x => x.Name).Distinct().ToList()
                }
            };
            foreach (var inputOption in DraftingInputOptions)
                inputOption.PropertyChanged += (sender, args) => FilterDraftings();
        }

        public LightWallsVm LightWallsVm { get; set; }
        public WallsVm WallsVm { get; set; }
        public ObservableCollection<InputOption> InputOptions { get; set; }
        /// <summary>
        /// Plain auto-property, so the two Set...InputOptions methods raise its change notification
        /// by hand.
        /// </summary>
        public bool IsLightWalls { get; set; }

        public RelayCommand OpenLinksCmd { get; set; }
        public RelayCommand CreateTypesCmd { get; set; }
        public RelayCommand CopyScheduleCmd { get; set; }
        public RelayCommand CheckCmd { get; set; }
        public RelayCommand SelectedDraftingCmd { get; set; }
        public ObservableCollection<InputOption> DraftingInputOptions { get; set; }

        public List<DraftingViewInfo> AllDraftingViewInfos { get; set; }
        /// <summary>
        /// Counts the filtered list, not AllDraftingViewInfos.
        /// </summary>
        public int AllDraftingsCount => FilteredDraftingViewInfos.Count;

        public List<DraftingViewInfo> FilteredDraftingViewInfos
        {
            get => _filteredDraftingViewInfos;
            set
            {
                _filteredDraftingViewInfos = value;
                RaisePropertyChanged(nameof(FilteredDraftingViewInfos));
            }
        }

        /// <summary>
        /// Computed on each read, so FilterDraftings and SelectedDraftingCmd raise its change
        /// notification themselves.
        /// </summary>
        public int SelectedDraftingsCount => FilteredDraftingViewInfos.Count(x => x.IsSelected);

        public ICommand CreateDraftingsCmd { get; }
        public ICommand DropSelectionCmd { get; }


        private void OpenLinks()
        {
            Process.Start("https://www.wall-systems.example/bim_documents");
        }

        private void FilterDraftings()
        {
            // Walls selected in either sub-model count, whichever mode is active.
            var selectedWalls = WallsVm.WallInfos.Concat<BaseEntity>(LightWallsVm.WallInfos).Where(x => x.IsSelected).ToList();
            FilterDraftings(selectedWalls);
        }

        /// <summary>
        /// Switching to light walls only swaps the options and does not rerun Filter; switching to
        /// a material type swaps the options and then filters.
        /// </summary>
        private void WallTypeOptionOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(wallTypeOption.SelectedItem))
                if (wallTypeOption.SelectedItem == "Каркасно-обшивные перегородки")
                    SetLightsInputOptions();
                else
                {
                    SetWallsInputOptions();
                    Filter();
                }
        }

        public void Filter()
        {
            if (IsLightWalls)
                LightWallsVm.Filter(InputOptions.ToList());
            else
                WallsVm.Filter(InputOptions.ToList());
        }

        protected void CreateTypes()
        {
            if (IsLightWalls)
                LightWallsVm.CreateTypesCmd.Execute(null);
            else
                WallsVm.CreateTypesCmd.Execute(null);
        }

        protected void CopySchedule()
        {
            if (IsLightWalls)
                LightWallsVm.CopyScheduleCmd.Execute(null);
            else
                WallsVm.CopyScheduleCmd.Execute(null);
        }

        private void SetLightsInputOptions()
        {
            IsLightWalls = true;
            // A fresh collection is built on each switch with wallTypeOption kept first, so
            // bindings see the new list through the InputOptions notification raised below.
            InputOptions = new ObservableCollection<InputOption> { wallTypeOption };
            foreach (var lightWallsVmInputOption in LightWallsVm.InputOptions)
                InputOptions.Add(lightWallsVmInputOption);
            RaisePropertyChanged(nameof(IsLightWalls));
            RaisePropertyChanged(nameof(InputOptions));
        }

        private void SetWallsInputOptions()
        {
            IsLightWalls = false;
            InputOptions = new ObservableCollection<InputOption> { wallTypeOption };
            foreach (var wallsVmInputOption in WallsVm.InputOptions)
                InputOptions.Add(wallsVmInputOption);
            RaisePropertyChanged(nameof(IsLightWalls));
            RaisePropertyChanged(nameof(InputOptions));
        }

        private void CreateDraftings()
        {
            var document = _model.GetDraftingDocument();
            // The lambda reads the selection from AllDraftingViewInfos when CopyEvent runs it, so
            // views selected earlier but hidden by the current filter are copied too; sD and tD
            // are the two documents CopyEvent passes in.
            _copyEvent.SetAction(document,
                (sD, tD) => _model.CopyDraftingViews(AllDraftingViewInfos.Where(x => x.IsSelected), sD, tD),
                "Генерация чертежных видов", "Генерация чертежных видов завершена!", false);
        }

        private void DropSelection()
        {
            // Clears every selection, not only the visible ones, then reruns the filter so both
            // counts refresh.
            AllDraftingViewInfos.ForEach(x => x.IsSelected = false);
            FilterDraftings();
        }

        private void FilterDraftings(IReadOnlyCollection<BaseEntity> selectedWalls)
        {
            var draftingViewInfos = new List<DraftingViewInfo>();
            // With walls selected, a drafting view is kept when its WallName is a prefix of a
            // selected wall's Name, e.g. wall W-12.1 keeps views whose WallName is W-12. With no
            // walls selected, every drafting view passes.
            if (selectedWalls.Any())
                foreach (var wallName in selectedWalls.Select(x => x.Name).Distinct())
                    draftingViewInfos.AddRange(AllDraftingViewInfos.Where(x => wallName.StartsWith(x.WallName))
                        .ToList());
            else
                draftingViewInfos = AllDraftingViewInfos;

            var name = DraftingInputOptions.OfType<SingleInputOption<string>>()
                .FirstOrDefault(x => x.InputType == InputType.DraftingViewName);
            var type = DraftingInputOptions.OfType<SingleInputOption<string>>()
                .FirstOrDefault(x => x.InputType == InputType.DraftingViewType);


            // A view matched by several selected walls is kept once. An empty search option places
            // no constraint, otherwise the match is exact, and a view must pass both options.
            FilteredDraftingViewInfos = draftingViewInfos.Distinct()
                .Where(x => string.IsNullOrEmpty(name.SelectedItem) || x.Name == name.SelectedItem)
                .Where(x => string.IsNullOrEmpty(type.SelectedItem) || x.TypeName == type.SelectedItem).ToList();

            RaisePropertyChanged(nameof(SelectedDraftingsCount));
            RaisePropertyChanged(nameof(AllDraftingsCount));
        }
    }
}
