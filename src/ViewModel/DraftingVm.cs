/*
 * Lists drafting views loaded once from the database, lets the user narrow them by node type and
 * name, and queues the copying of the selected ones through CopyEvent. Filter runs on each change
 * of either search option and always starts again from AllDraftingViewInfos. It therefore replaces
 * any narrowing made by FilterBySelectedWalls rather than combining with it.
 */
using Autodesk.Revit.DB;
using Db;
using Db.Entity;
using Lannevel.Model;
using Lannevel.Revit;
using MicroMvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Lannevel.ViewModel
{
    public class DraftingVm : ViewModelBase
    {
        private readonly CopyEvent _copyEvent;
        private readonly MyDbContext _ctx;
        private readonly RModel _model;
        private List<DraftingViewInfo> _filteredDraftingViewInfos;

        public DraftingVm(RModel model, CopyEvent copyEvent, MyDbContext ctx)
        {
            _model = model;
            _copyEvent = copyEvent;
            _ctx = ctx;

            // The predicate reads FilteredDraftingViewInfos lazily, so the assignment below only
            // has to happen before the command is first checked.
            CreateDraftingsCmd = new RelayCommand(CreateDraftings, () => FilteredDraftingViewInfos.Any());
            AllDraftingViewInfos = _ctx.DraftingViewInfos.ToList();
            FilteredDraftingViewInfos = AllDraftingViewInfos;
            // Option items come from the full list, so they keep every type and name whatever
            // filter is applied later.
            InputOptions = new ObservableCollection<InputOption>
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
            foreach (var inputOption in InputOptions)
                inputOption.PropertyChanged += (sender, args) => Filter();
        }

        public ObservableCollection<InputOption> InputOptions { get; set; }

        public List<DraftingViewInfo> AllDraftingViewInfos { get; set; }

        public List<DraftingViewInfo> FilteredDraftingViewInfos
        {
            get => _filteredDraftingViewInfos;
            set
            {
                _filteredDraftingViewInfos = value;
                RaisePropertyChanged(nameof(FilteredDraftingViewInfos));
            }
        }

        public ICommand CreateDraftingsCmd { get; }

        private void CreateDraftings()
        {
            var document = _model.GetDraftingDocument();
            // Selection is read from AllDraftingViewInfos when CopyEvent runs the action, so
            // selected views hidden by the filter are copied as well.
            _copyEvent.SetAction(document,
                (sD, tD) => _model.CopyDraftingViews(AllDraftingViewInfos.Where(x => x.IsSelected), sD, tD),
                "Генерация чертежных видов", "Генерация чертежных видов завершена!", false);
        }

        private void Filter()
        {
            var name = InputOptions.OfType<SingleInputOption<string>>()
                .FirstOrDefault(x => x.InputType == InputType.DraftingViewName);
            var type = InputOptions.OfType<SingleInputOption<string>>()
                .FirstOrDefault(x => x.InputType == InputType.DraftingViewType);


            FilteredDraftingViewInfos = AllDraftingViewInfos
                .Where(x => string.IsNullOrEmpty(name.SelectedItem) || x.Name == name.SelectedItem)
                .Where(x => string.IsNullOrEmpty(type.SelectedItem) || x.TypeName == type.SelectedItem).ToList();
        }

        /// <summary>
        /// Keeps each drafting view whose WallName is a prefix of a selected wall's Name; an empty
        /// selection leaves the filtered list empty, and the search options are not applied here.
        /// </summary>
        public void FilterBySelectedWalls(List<BaseEntity> selectedWalls)
        {
            var draftingViewInfos = new List<DraftingViewInfo>();
            foreach (var wallName in selectedWalls.Select(x => x.Name).Distinct())
                draftingViewInfos.AddRange(AllDraftingViewInfos.Where(x => wallName.StartsWith(x.WallName)).ToList());

            // A view matched by several selected walls is kept once.
            FilteredDraftingViewInfos = draftingViewInfos.Distinct().ToList();
        }
    }
}
