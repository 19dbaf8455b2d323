/*
 * Stand-in for the Revit API, the host program, which is not rebuilt: an in-memory document that
 * holds elements, parameter bindings and an undo log for the open transaction. Members beyond the
 * Revit API (public constructors, SaveAs registering a path) are the host's side of the stand-in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly Dictionary<ElementId, Element> _elements = new Dictionary<ElementId, Element>();
        private int _nextId = 1;
        internal Transaction OpenTransaction;

        public Document(Application application)
        {
            Application = application;
            Settings = new Settings();
            ParameterBindings = new BindingMap(this);
        }

        public Application Application { get; }
        public Settings Settings { get; }
        public BindingMap ParameterBindings { get; }
        public bool IsModifiable => OpenTransaction != null;

        public Element GetElement(ElementId id)
        {
            return id != null && _elements.TryGetValue(id, out var element) ? element : null;
        }

        /// <summary>Keeps this document for the path, as Revit keeps a saved file.</summary>
        public void SaveAs(string path)
        {
            Application.Files[System.IO.Path.GetFullPath(path)] = this;
        }

        public bool Close(bool saveModified)
        {
            if (OpenTransaction != null)
                throw new InvalidOperationException("The document has an open transaction.");
            // Nothing is saved or released here: saveModified is ignored and the document stays in
            // Application.Files, so a later OpenDocumentFile on its path returns this same
            // instance with its changes, whereas Revit saves when asked and reopens the file from
            // disk.
            return true;
        }

        internal IEnumerable<Element> Elements => _elements.Values.ToList();

        internal void Add(Element element)
        {
            Modify(() => _elements.Remove(element.Id));
            element.Id = new ElementId(_nextId++);
            _elements[element.Id] = element;
        }

        /// <summary>Records how to undo a change; Revit refuses changes outside a transaction.</summary>
        internal void Modify(Action undo)
        {
            if (OpenTransaction == null)
                throw new Exceptions.ModificationOutsideTransactionException();
            OpenTransaction.Undo.Add(undo);
        }
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class Categories
    {
        private readonly Dictionary<BuiltInCategory, Category> _items = new Dictionary<BuiltInCategory, Category>();

        public Category get_Item(BuiltInCategory category)
        {
            if (!_items.TryGetValue(category, out var item))
                _items[category] = item = new Category(category);
            return item;
        }
    }

    public class Category
    {
        internal Category(BuiltInCategory id)
        {
            Id = new ElementId((int) id);
        }

        public ElementId Id { get; }
    }

    public class CategorySet
    {
        private readonly List<Category> _items = new List<Category>();

        public bool Insert(Category category)
        {
            if (Contains(category)) return false;
            _items.Add(category);
            return true;
        }

        public bool Contains(Category category) => _items.Any(x => x.Id.Equals(category?.Id));
    }

    public class ElementId
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public ElementId(BuiltInParameter id) : this((int) id)
        {
        }

        public int IntegerValue { get; }
        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
    }

    public class Transaction : IDisposable
    {
        private readonly Document _doc;
        private string _name;
        internal readonly List<Action> Undo = new List<Action>();

        public Transaction(Document doc)
        {
            _doc = doc;
        }

        public Transaction(Document doc, string name) : this(doc)
        {
            _name = name;
        }

        public TransactionStatus Start()
        {
            if (_doc.OpenTransaction != null)
                throw new Exceptions.InvalidOperationException("Another transaction is open in this document.");
            _doc.OpenTransaction = this;
            return TransactionStatus.Started;
        }

        public TransactionStatus Start(string name)
        {
            _name = name;
            return Start();
        }

        public string GetName() => _name;

        public TransactionStatus Commit()
        {
            // Only the open transaction is cleared; Revit also regenerates the model and runs
            // failure processing when a transaction commits.
            End();
            return TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            End();
            for (var i = Undo.Count - 1; i >= 0; i--) Undo[i]();
            return TransactionStatus.RolledBack;
        }

        private void End()
        {
            if (_doc.OpenTransaction != this)
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            _doc.OpenTransaction = null;
        }

        /// <summary>An unfinished transaction is rolled back, as Revit does.</summary>
        public void Dispose()
        {
            if (_doc.OpenTransaction == this) RollBack();
        }
    }

    public enum TransactionStatus
    {
        Started,
        Committed,
        RolledBack
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : System.OperationCanceledException
    {
    }

    public class InvalidOperationException : System.InvalidOperationException
    {
        public InvalidOperationException(string message) : base(message)
        {
        }
    }

    public class ModificationOutsideTransactionException : InvalidOperationException
    {
        public ModificationOutsideTransactionException()
            : base("Attempt to modify the model outside of transaction.")
        {
        }
    }
}
