/*
 * Builds the root view model. One database context is created and handed to the light walls, walls
 * and ceiling view models, and the first two are wrapped together in CombinedWallsVm. Only the
 * light walls view model receives the Revit application and document.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Db;
using Lannevel.Model;
using Lannevel.Revit;
using MicroMvvm;

namespace Lannevel.ViewModel
{
    public class MainVm : ViewModelBase
    {
        private readonly RModel model;
        private readonly MyEvent myEvent;
        private readonly CopyEvent copyEvent;

        public MainVm(RModel model,
            MyEvent myEvent,
            CopyEvent copyEvent,
            Application app,
            Document doc)
        {
            this.model = model;
            this.myEvent = myEvent;
            this.copyEvent = copyEvent;

            // This single instance is shared by all the child view models.
            var ctx = new MyDbContext();
            var lightWallsVm = new LightWallsVm(model, myEvent, copyEvent, ctx, app, doc);
            var wallsVm = new WallsVm(model, myEvent, copyEvent, ctx);
            this.CellingVm = new CellingVm(model, myEvent, copyEvent, ctx);
            CombinedWallsVm = new CombinedWallsVm(lightWallsVm, wallsVm, this.model, this.copyEvent, ctx);
        }

        public CombinedWallsVm CombinedWallsVm { get; set; }
        public CellingVm CellingVm { get; set; }
    }
}
