/*
 * Named constants for the input kinds, from construction category to drafting view type.
 */
namespace Lannevel.ViewModel
{
    public enum InputType
    {
        ConstructionCategory,
        WallThinckness,
        NoiseIndex,
        EI,
        FireClass,
        IsolationThickness,
        MaterialType,
        DraftingViewName,
        DraftingViewType
    }
}
