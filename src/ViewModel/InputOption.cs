/*
 * Base for filter inputs, holding a title and an InputType tag.
 */
using MicroMvvm;

namespace Lannevel.ViewModel
{
    public class InputOption : ViewModelBase
    {
        public string Type => "";
        public InputType InputType { get; set; }
        public string Title { get; set; }
    }
}
