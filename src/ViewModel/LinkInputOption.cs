/*
 * An input option that shows a link. Its command opens Url through Process.Start and does nothing
 * when Url is null or empty.
 */
using MicroMvvm;
using System.Diagnostics;
using System.Windows.Input;

namespace Lannevel.ViewModel
{
    public class LinkInputOption : InputOption
    {
        public LinkInputOption()
        {
            NavigateCmd = new RelayCommand(Navigate, () => true);
        }

        public string Type { get => "link"; }
        public string Url { get; set; }

        public ICommand NavigateCmd { get; set; }

        private void Navigate()
        {
            if (!string.IsNullOrEmpty(Url))
                Process.Start(Url);
        }
    }
}
