/*
 * Adds a ShowGreater flag with change notification to SingleInputOption<double?>; both threshold
 * options derive from it.
 */
namespace Lannevel.ViewModel
{
    public abstract class GreaterInputOption : SingleInputOption<double?>
    {
        private bool showGreater;

        public bool ShowGreater
        {
            get => showGreater;
            set
            {
                showGreater = value;
                RaisePropertyChanged(nameof(ShowGreater));
            }
        }
    }
}
