/*
 * Database rows. BaseEntity holds what every catalogue row has: its name, the Revit type name it
 * stands for, and the IsSelected flag that the views bind, which is not stored.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace Db.Entity
{
    /// <summary>
    /// Base of every catalogue row; EF Core takes the Id property as each row type's primary key by
    /// convention, and PropertyChanged lets WPF bindings see IsSelected change.
    /// </summary>
    public abstract class BaseEntity : INotifyPropertyChanged
    {
        private bool _isSelected;

        public int Id { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }

        [NotMapped]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The event is raised on every assignment, even when the value is unchanged, so a
                // binding refreshes each time the flag is set.
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Protected so that derived rows such as FloorInfo can raise changes for their own
        /// unmapped properties; with no subscribers the null-conditional call does nothing.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class LightWallInfo : BaseEntity
    {
        public int WallThincnkness { get; set; }
        public int NoiseIndex { get; set; }
        public double EI { get; set; }
        public double FireClass { get; set; }
    }

    public class WallInfo : BaseEntity
    {
        public int WallThickness { get; set; }
        public string MaterialType { get; set; }
    }

    public class CellingInfo : BaseEntity
    {
        public int IsolationThickness { get; set; }
        public int SheetsCount { get; set; }
    }

    public class FloorInfo : BaseEntity
    {
        private double _noiseIndexView;

        public double NoiseIndex { get; set; }
        public double NoiseIndex1 { get; set; }
        public double NoiseIndex2 { get; set; }

        /// <summary>The index shown for the chosen sheet count; set by CellingVm, not stored.</summary>
        [NotMapped]
        public double NoiseIndexView
        {
            get => _noiseIndexView;
            set
            {
                // Raises PropertyChanged on every set, as IsSelected does, so the view updates
                // whenever CellingVm writes a new value.
                _noiseIndexView = value;
                RaisePropertyChanged(nameof(NoiseIndexView));
            }
        }
    }

    public class DraftingViewInfo : BaseEntity
    {
        public string FullName { get; set; }
        public string WallName { get; set; }
    }

    public class UnitType
    {
        public int Id { get; set; }
        public string RevitType { get; set; }
    }

    public class WallParameter
    {
        public int Id { get; set; }
        public string Guid { get; set; }
        /// <summary>
        /// Nullable, so a parameter may have no unit type; by EF Core convention this is the
        /// foreign key behind the UnitType navigation, and the relation is therefore optional.
        /// </summary>
        public int? UnitTypeId { get; set; }
        public UnitType UnitType { get; set; }
    }

    /// <summary>
    /// Holds one number per light wall, wall thickness and parameter; LightWallId and ParameterId
    /// have no navigation properties, so EF Core declares no relation for them by convention.
    /// </summary>
    public class Consumption
    {
        public int Id { get; set; }
        public int LightWallId { get; set; }
        public int WallThickness { get; set; }
        public int ParameterId { get; set; }
        public double Value { get; set; }
    }

    public class HeightToStep
    {
        public int Id { get; set; }
        public int WallId { get; set; }
        public double Height { get; set; }
        public int Step { get; set; }
    }
}
