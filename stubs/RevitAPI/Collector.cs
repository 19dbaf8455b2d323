/*
 * Stand-in for the Revit API: element collection and filters, unit conversion, copying between
 * documents, and the enums and attributes the add-in names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document)
        {
            _elements = document.Elements;
        }

        private FilteredElementCollector Where(Func<Element, bool> predicate)
        {
            _elements = _elements.Where(predicate);
            return this;
        }

        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);

        public FilteredElementCollector OfCategory(BuiltInCategory category) =>
            Where(x => x.Category != null && x.Category.Id.IntegerValue == (int) category);

        public FilteredElementCollector WhereElementIsNotElementType() => Where(x => !(x is ElementType));

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesFilter);

        public IList<Element> ToElements() => _elements.ToList();

        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly IList<ElementFilter> _filters;

        public LogicalOrFilter(IList<ElementFilter> filters)
        {
            _filters = filters;
        }

        public override bool PassesFilter(Element element) => _filters.Any(x => x.PassesFilter(element));
    }

    public class ElementParameterFilter : ElementFilter
    {
        private readonly FilterRule _rule;

        public ElementParameterFilter(FilterRule rule)
        {
            _rule = rule;
        }

        public override bool PassesFilter(Element element) => _rule.ElementPasses(element);
    }

    public abstract class FilterRule
    {
        internal abstract bool ElementPasses(Element element);
    }

    public class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter)
        {
            Parameter = parameter;
        }

        public ElementId Parameter { get; }
    }

    public abstract class FilterStringRuleEvaluator
    {
        internal abstract bool Evaluate(string value, string ruleString, StringComparison comparison);
    }

    public class FilterStringEquals : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string value, string ruleString, StringComparison comparison) =>
            string.Equals(value, ruleString, comparison);
    }

    public class FilterStringRule : FilterRule
    {
        private readonly ParameterValueProvider _provider;
        private readonly FilterStringRuleEvaluator _evaluator;
        private readonly string _ruleString;
        private readonly bool _caseSensitive;

        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator,
            string ruleString, bool caseSensitive)
        {
            _provider = valueProvider;
            _evaluator = evaluator;
            _ruleString = ruleString;
            _caseSensitive = caseSensitive;
        }

        internal override bool ElementPasses(Element element)
        {
            // The provider's id is looked up only as a BuiltInParameter; Revit also resolves the
            // ids of shared and project parameters.
            var parameter = element.get_Parameter((BuiltInParameter) _provider.Parameter.IntegerValue);
            return parameter != null && parameter.StorageType == StorageType.String &&
                   _evaluator.Evaluate(parameter.AsString(), _ruleString,
                       _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class UnitUtils
    {
        /// <summary>How many of each unit make one internal unit (feet, square feet, cubic feet).</summary>
        private static double PerInternal(DisplayUnitType unit)
        {
            switch (unit)
            {
                case DisplayUnitType.DUT_MILLIMETERS: return 304.8;
                case DisplayUnitType.DUT_METERS: return 0.3048;
                case DisplayUnitType.DUT_SQUARE_METERS: return 0.09290304;
                case DisplayUnitType.DUT_CUBIC_METERS: return 0.028316846592;
                // Only these four units convert here, and any other unit throws; Revit converts
                // every display unit. For example, ConvertToInternalUnits(3000, DUT_MILLIMETERS)
                // gives 3000 / 304.8 ≈ 9.843 feet.
                default: throw new ArgumentException("Unsupported unit " + unit);
            }
        }

        public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit) =>
            value * PerInternal(displayUnit);

        public static double ConvertToInternalUnits(double value, DisplayUnitType displayUnit) =>
            value / PerInternal(displayUnit);
    }

    public class Transform
    {
        public static Transform Identity { get; } = new Transform();
    }

    public class CopyPasteOptions
    {
        internal IDuplicateTypeNamesHandler Handler;

        public void SetDuplicateTypeNamesHandler(IDuplicateTypeNamesHandler handler)
        {
            Handler = handler;
        }
    }

    public interface IDuplicateTypeNamesHandler
    {
        DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args);
    }

    public class DuplicateTypeNamesHandlerArgs
    {
        private readonly ICollection<ElementId> _typeIds;

        internal DuplicateTypeNamesHandlerArgs(ICollection<ElementId> typeIds)
        {
            _typeIds = typeIds;
        }

        public ICollection<ElementId> GetTypeIds() => _typeIds;
    }

    public enum DuplicateTypeAction
    {
        Abort,
        UseDestinationTypes
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Copies the elements into the target document. Types whose class and name already stand
        /// there go to the options' handler; UseDestinationTypes gives the existing type's id, and
        /// Abort (or no handler) stops the copy.
        /// </summary>
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy,
            Document destinationDocument, Transform transform, CopyPasteOptions options)
        {
            // The transform argument is never used, so copies keep their source placement; Revit
            // applies the transform to each copied element.
            var sources = elementsToCopy.Select(sourceDocument.GetElement).ToList();
            var existing = sources.OfType<ElementType>().ToDictionary(x => x, x =>
                new FilteredElementCollector(destinationDocument).OfClass(x.GetType())
                    .FirstOrDefault(y => y.GetType() == x.GetType() && y.Name == x.Name));
            var duplicates = existing.Where(x => x.Value != null).Select(x => x.Key.Id).ToList();
            if (duplicates.Any() && (options.Handler?.OnDuplicateTypeNamesFound(
                    new DuplicateTypeNamesHandlerArgs(duplicates)) ?? DuplicateTypeAction.Abort) == DuplicateTypeAction.Abort)
                throw new Exceptions.InvalidOperationException("The copy was aborted: duplicate type names.");
            return sources.Select(x => x is ElementType t && existing[t] != null
                ? existing[t].Id
                : x.CopyTo(destinationDocument).Id).ToList();
        }
    }

    public static class DuplicateViewUtils
    {
        /// <summary>Like Revit, runs its own transaction, so none may be open in the target.</summary>
        public static ICollection<ElementId> DuplicateDraftingViews(Document sourceDocument,
            ICollection<ViewDrafting> draftingViews, Document destinationDocument)
        {
            using (var t = new Transaction(destinationDocument, "Duplicate drafting views"))
            {
                t.Start();
                var ids = draftingViews.Select(x => x.CopyTo(destinationDocument).Id).ToList();
                t.Commit();
                return ids;
            }
        }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public enum FailureProcessingResult
    {
        Continue
    }

    public class FailureDefinitionId
    {
        private readonly Guid _guid;

        public FailureDefinitionId(Guid guid)
        {
            _guid = guid;
        }

        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) => Equals(a, b);
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) => !Equals(a, b);
        public override bool Equals(object obj) => obj is FailureDefinitionId other && other._guid == _guid;
        public override int GetHashCode() => _guid.GetHashCode();
    }

    public static class BuiltInFailures
    {
        public static class CopyPasteFailures
        {
            public static FailureDefinitionId CannotCopyDuplicates { get; } =
                new FailureDefinitionId(new Guid("00000000-0000-0000-0000-000000000001"));
        }
    }

    public class FailureMessageAccessor
    {
        private readonly FailureDefinitionId _id;

        public FailureMessageAccessor(FailureDefinitionId id)
        {
            _id = id;
        }

        public FailureDefinitionId GetFailureDefinitionId() => _id;
    }

    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages;

        public FailuresAccessor(IEnumerable<FailureMessageAccessor> messages)
        {
            _messages = messages.ToList();
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.ToList();

        public void DeleteWarning(FailureMessageAccessor message) => _messages.Remove(message);
    }

    public enum BuiltInCategory
    {
        OST_Walls = -2000011
    }

    public enum BuiltInParameter
    {
        SYMBOL_NAME_PARAM = -1002002,
        WALL_USER_HEIGHT_PARAM = -1001300
    }

    public enum BuiltInParameterGroup
    {
        PG_GEOMETRY = -5000107
    }

    public enum DisplayUnitType
    {
        DUT_METERS,
        DUT_MILLIMETERS,
        DUT_SQUARE_METERS,
        DUT_CUBIC_METERS
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual
    }

    public enum RegenerationOption
    {
        Manual
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option)
        {
            Option = option;
        }

        public RegenerationOption Option { get; }
    }
}
