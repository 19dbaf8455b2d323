/*
 * A single-choice filter option bound to a combo box. Setting SelectedItem raises SelectionChanged
 * and a property-changed notification. ClearSelectCmd reports the old value through
 * SelectionCleared, empties the combo box and resets the selection to default(T). For string,
 * default(T) is null, which the filters treat the same as an empty string.
 */
using MicroMvvm;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Lannevel.ViewModel
{
    public class SingleInputOption<T> : InputOption
    {
        private T _selectedItem;
        private bool isEnabled = true;

        public List<T> Items { get; set; } = new List<T>();

        public SingleInputOption()
        {
            ClearSelectCmd = new RelayCommand<ComboBox>(ClearSelect, x => true);
        }

        public string Type { get => "single"; }
        public T SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnSelectionChanged();
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }
        public bool IsEditable { get; set; }
        public bool IsEnabled
        {
            get => isEnabled; set
            {
                isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public event System.EventHandler SelectionChanged;
        public RelayCommand<ComboBox> ClearSelectCmd { get; }
        public event System.EventHandler<T> SelectionCleared;

        /// <summary>
        /// SelectedIndex -1 clears the control's own selection. The SelectedItem setter raises
        /// SelectionChanged, and the explicit call after it raises it once more.
        /// </summary>
        private void ClearSelect(ComboBox comboBox)
        {
            OnSelectionCleared(SelectedItem);
            comboBox.SelectedIndex = -1;
            SelectedItem = default(T);
            OnSelectionChanged();
        }

        protected virtual void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, System.EventArgs.Empty);
        }

        protected virtual void OnSelectionCleared(T arg)
        {
            SelectionCleared?.Invoke(this, arg);
        }
    }
}
