/*
 * Stand-in for the Revit API: elements, their parameters and the shared-parameter bindings that
 * give elements of a category their parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Element
    {
        private string _name;
        /// <summary>Parameter values by GUID (shared) or BuiltInParameter (built-in).</summary>
        private Dictionary<object, object> _values = new Dictionary<object, object>();
        private List<Definition> _ownDefinitions = new List<Definition>();

        /// <summary>
        /// Public construction is stub-only: Revit gives Element and its subclasses no public
        /// constructors and creates elements through Create methods. Here every constructor also
        /// registers the element in the document at once.
        /// </summary>
        public Element(Document document, string name, BuiltInCategory? category = null)
        {
            Document = document;
            _name = name;
            if (category.HasValue) Category = document.Settings.Categories.get_Item(category.Value);
            document.Add(this);
        }

        public Document Document { get; private set; }
        public ElementId Id { get; internal set; }
        public Category Category { get; private set; }

        public virtual string Name
        {
            get => _name;
            set
            {
                var old = _name;
                Document.Modify(() => _name = old);
                _name = value;
            }
        }

        /// <summary>Gives this element a parameter of its own, as Revit's built-in ones are.</summary>
        public Parameter AddParameter(BuiltInParameter id, string name, StorageType storageType)
        {
            // Revit's Element has no AddParameter; its built-in parameters come with the element
            // itself.
            var definition = new InternalDefinition(id, name, storageType);
            Document.Modify(() => _ownDefinitions.Remove(definition));
            _ownDefinitions.Add(definition);
            return new Parameter(this, definition);
        }

        public Parameter get_Parameter(Guid guid)
        {
            var definition = Definitions().OfType<ExternalDefinition>().FirstOrDefault(x => x.GUID == guid);
            return definition == null ? null : new Parameter(this, definition);
        }

        public Parameter get_Parameter(BuiltInParameter id)
        {
            if (id == BuiltInParameter.SYMBOL_NAME_PARAM && TypeName != null)
                return new Parameter(this, new InternalDefinition(id, "Имя типа", StorageType.String));
            var definition = Definitions().OfType<InternalDefinition>().FirstOrDefault(x => x.BuiltInParameter == id);
            return definition == null ? null : new Parameter(this, definition);
        }

        public Parameter LookupParameter(string name)
        {
            var definition = Definitions().FirstOrDefault(x => x.Name == name);
            return definition == null ? null : new Parameter(this, definition);
        }

        /// <summary>The type name that SYMBOL_NAME_PARAM reads; null for elements without a type.</summary>
        internal virtual string TypeName => null;

        private IEnumerable<Definition> Definitions()
        {
            return _ownDefinitions.Concat(Document.ParameterBindings.DefinitionsFor(this));
        }

        internal object GetValue(Definition definition)
        {
            if (definition is InternalDefinition i && i.BuiltInParameter == BuiltInParameter.SYMBOL_NAME_PARAM)
                return TypeName;
            return _values.TryGetValue(definition.Key, out var value) ? value : null;
        }

        internal void SetValue(Definition definition, object value)
        {
            var had = _values.TryGetValue(definition.Key, out var old);
            Document.Modify(() =>
            {
                if (had) _values[definition.Key] = old;
                else _values.Remove(definition.Key);
            });
            _values[definition.Key] = value;
        }

        /// <summary>A copy of this element, with its parameters, added to another document.</summary>
        internal virtual Element CopyTo(Document target)
        {
            var copy = (Element) MemberwiseClone();
            copy._values = new Dictionary<object, object>(_values);
            copy._ownDefinitions = new List<Definition>(_ownDefinitions);
            copy.Document = target;
            if (Category != null) copy.Category = target.Settings.Categories.get_Item((BuiltInCategory) Category.Id.IntegerValue);
            target.Add(copy);
            return copy;
        }
    }

    public class ElementType : Element
    {
        public ElementType(Document document, string name, BuiltInCategory? category = null)
            : base(document, name, category)
        {
        }

        internal override string TypeName => Name;
    }

    public class WallType : ElementType
    {
        public WallType(Document document, string name) : base(document, name, BuiltInCategory.OST_Walls)
        {
        }
    }

    public class CeilingType : ElementType
    {
        /// <summary>
        /// No category is passed, so this type's Category is null and no category binding reaches
        /// it. In Revit, a ceiling type belongs to the Ceilings category.
        /// </summary>
        public CeilingType(Document document, string name) : base(document, name)
        {
        }
    }

    public class Wall : Element
    {
        /// <summary>A wall of the given type with its unconnected height in feet.</summary>
        public Wall(WallType wallType, double height) : base(wallType.Document, null, BuiltInCategory.OST_Walls)
        {
            WallType = wallType;
            AddParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, "Неприсоединенная высота", StorageType.Double).Set(height);
        }

        public WallType WallType { get; }

        /// <summary>A wall's name is the name of its type, as in Revit.</summary>
        public override string Name
        {
            get => WallType.Name;
            set => WallType.Name = value;
        }

        internal override string TypeName => WallType.Name;
    }

    public class View : Element
    {
        public View(Document document, string name) : base(document, name)
        {
        }
    }

    public class ViewSchedule : View
    {
        public ViewSchedule(Document document, string name) : base(document, name)
        {
        }
    }

    public class ViewDrafting : View
    {
        public ViewDrafting(Document document, string name) : base(document, name)
        {
        }
    }

    public class SharedParameterElement : Element
    {
        internal SharedParameterElement(Document document, ExternalDefinition definition)
            : base(document, definition.Name)
        {
            GuidValue = definition.GUID;
        }

        public Guid GuidValue { get; }
    }

    public enum StorageType
    {
        None,
        Integer,
        Double,
        String,
        ElementId
    }

    public class Parameter
    {
        private readonly Element _element;

        internal Parameter(Element element, Definition definition)
        {
            _element = element;
            Definition = definition;
        }

        public Definition Definition { get; }
        public StorageType StorageType => Definition.StorageType;

        public double AsDouble() => _element.GetValue(Definition) is double d ? d : 0;
        public int AsInteger() => _element.GetValue(Definition) is int i ? i : 0;
        public string AsString() => StorageType == StorageType.String ? (string) _element.GetValue(Definition) : null;

        /// <summary>
        /// Numbers formatted as text in a metric project's units (lengths in m, areas in m², volumes
        /// in m³); null for text parameters, as their value has no units.
        /// </summary>
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    // Units here are fixed metric factors, whereas Revit formats by the document's
                    // unit settings; a project in other units would give different text in Revit.
                    var factor = Definition.DataType == "LENGTH" ? 0.3048 : Definition.DataType == "AREA" ? 0.09290304
                        : Definition.DataType == "VOLUME" ? 0.028316846592 : 1;
                    return (AsDouble() * factor).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
                case StorageType.Integer: return AsInteger().ToString();
                default: return null;
            }
        }

        /// <summary>Like Revit, false when the value does not fit the storage type.</summary>
        public bool Set(double value) => Set(StorageType.Double, value);
        public bool Set(int value) => Set(StorageType.Integer, value);
        public bool Set(string value) => Set(StorageType.String, value);

        private bool Set(StorageType type, object value)
        {
            if (type != StorageType) return false;
            _element.SetValue(Definition, value);
            return true;
        }
    }

    public abstract class Definition
    {
        protected Definition(string name, StorageType storageType)
        {
            Name = name;
            StorageType = storageType;
        }

        public string Name { get; }
        internal StorageType StorageType { get; }
        internal abstract object Key { get; }
        /// <summary>The shared-parameter file's DATATYPE, e.g. LENGTH or AREA.</summary>
        internal string DataType { get; set; }
    }

    public class InternalDefinition : Definition
    {
        internal InternalDefinition(BuiltInParameter id, string name, StorageType storageType) : base(name, storageType)
        {
            BuiltInParameter = id;
        }

        public BuiltInParameter BuiltInParameter { get; }
        internal override object Key => BuiltInParameter;
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(Guid guid, string name, StorageType storageType) : base(name, storageType)
        {
            GUID = guid;
        }

        public Guid GUID { get; }
        internal override object Key => GUID;
    }

    public class DefinitionFile
    {
        public List<DefinitionGroup> Groups { get; } = new List<DefinitionGroup>();
    }

    public class DefinitionGroup
    {
        public string Name { get; internal set; }
        public List<Definition> Definitions { get; } = new List<Definition>();
    }

    public abstract class Binding
    {
        protected Binding(CategorySet categories)
        {
            Categories = categories;
        }

        public CategorySet Categories { get; }
    }

    public class InstanceBinding : Binding
    {
        internal InstanceBinding(CategorySet categories) : base(categories)
        {
        }
    }

    public class TypeBinding : Binding
    {
        internal TypeBinding(CategorySet categories) : base(categories)
        {
        }
    }

    public class BindingMap
    {
        private readonly Document _doc;
        private readonly Dictionary<Guid, KeyValuePair<ExternalDefinition, Binding>> _items =
            new Dictionary<Guid, KeyValuePair<ExternalDefinition, Binding>>();

        internal BindingMap(Document doc)
        {
            _doc = doc;
        }

        public int Size => _items.Count;

        public Binding get_Item(Definition key) =>
            key is ExternalDefinition d && _items.TryGetValue(d.GUID, out var item) ? item.Value : null;

        /// <summary>
        /// Binds a shared parameter and adds its SharedParameterElement; false, as in Revit, when the
        /// definition is already bound.
        /// </summary>
        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            // The parameterGroup argument is ignored here; in Revit it sets the group under which
            // the parameter is shown.
            var definition = (ExternalDefinition) key;
            if (_items.ContainsKey(definition.GUID)) return false;
            _doc.Modify(() => _items.Remove(definition.GUID));
            _items[definition.GUID] = new KeyValuePair<ExternalDefinition, Binding>(definition, item);
            if (!_doc.Elements.OfType<SharedParameterElement>().Any(x => x.GuidValue == definition.GUID))
                new SharedParameterElement(_doc, definition);
            return true;
        }

        /// <summary>Instance bindings reach elements, type bindings reach element types, of their categories.</summary>
        internal IEnumerable<Definition> DefinitionsFor(Element element)
        {
            return _items.Values
                .Where(x => (x.Value is TypeBinding) == (element is ElementType)
                            && element.Category != null && x.Value.Categories.Contains(element.Category))
                .Select(x => (Definition) x.Key);
        }
    }
}
