/*
 * Base for view models that list database entries of one entity type, narrow them through input
 * options, and run type creation and schedule copying via the external events they receive. The
 * constructor stores the model, events and context, fills the list and options through abstract
 * hooks, then builds the two commands. Derived classes supply loading, options, filtering and type
 * creation; schedule copying has an overridable default.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Db;
using Db.Entity;
using Lannevel.Model;
using Lannevel.Revit;
using MicroMvvm;

namespace Lannevel.ViewModel
{
    public abstract class BaseWallsVm<T> : ViewModelBase where T : BaseEntity
    {
        protected readonly CopyEvent copyEvent;
        protected readonly MyDbContext ctx;
        protected readonly MyEvent eEvent;
        protected readonly RModel model;

        /// <summary>
        /// Fields are set before Init so the abstract hooks can use them; those overrides run
        /// before the derived constructor body, so they must not depend on anything that body sets.
        /// </summary>
        protected BaseWallsVm(RModel model, MyEvent eEvent, CopyEvent copyEvent, MyDbContext ctx)
        {
            this.model = model;
            this.eEvent = eEvent;
            this.copyEvent = copyEvent;
            this.ctx = ctx;
            Init();

            CreateTypesCmd = new RelayCommand(CreateTypes, () => true);
            CopyScheduleCmd = new RelayCommand(CopySchedule, () => true);
        }

        public List<T> WallInfos { get; protected set; }

        public ObservableCollection<InputOption> InputOptions { get; set; }

        protected List<T> _filteredInfos = new List<T>();

        /// <summary>
        /// Assigning raises change notification so bound views refresh; changing the list in place
        /// does not.
        /// </summary>
        public List<T> FilteredInfos
        {
            get { return _filteredInfos; }
            set
            {
                _filteredInfos = value;
                RaisePropertyChanged("FilteredInfos");
            }
        }
        protected abstract void SetWallsInfos();
        protected abstract void SetInputOptions();
        public abstract void Filter(List<InputOption> inputOptions);

        protected abstract void CreateTypes();

        private void Init()
        {
            SetWallsInfos();
            SetInputOptions();
        }

        public RelayCommand CreateTypesCmd { get; set; }

        public RelayCommand CopyScheduleCmd { get; set; }

        protected virtual void CopySchedule()
        {
            // The model's template document and a callback that copies schedules between the two
            // documents given to it are handed to the copy event, which runs them.
            var tempDoc = model.GetLightWallsDocument();
            copyEvent.SetAction(tempDoc, (sD, tD) => model.CopySchedule(sD, tD), "Генерация спецификации",
    "Генерация спецификации завершена!", true);
        }
    }
}
