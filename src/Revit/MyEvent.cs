/*
 * Runs a parameterless action inside a named transaction from Revit's API context, optionally
 * followed by a post action outside that transaction. SetAction stores everything and raises the
 * event; Execute runs it when Revit calls back.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Lannevel.Revit
{
    public class MyEvent : IExternalEventHandler
    {
        private Action doAction;
        private Document doc;
        private readonly ExternalEvent exEvent;
        private Action postAction;
        private string tName;

        public MyEvent()
        {
            exEvent = ExternalEvent.Create(this);
        }

        public void Execute(UIApplication app)
        {
            if (doAction != null)
            {
                // A null doc means the document active when Execute runs, not when SetAction was
                // called.
                if (doc == null)
                    doc = app.ActiveUIDocument.Document;
                using (var t = new Transaction(doc, tName))
                {
                    t.Start();
                    doAction();
                    t.Commit();
                }
            }

            // Runs after the commit, and also when no main action is set.
            if (postAction != null)
                postAction();
        }

        public string GetName()
        {
            return "MyEvent2";
        }

        public void SetAction(Action doAction,
            string tName = "MyEvent2", Action postAction = null,Document doc=null)
        {
            this.doAction = doAction;
            this.doc = doc;
            this.tName = tName;
            this.postAction = postAction;
            exEvent.Raise();
        }
    }
}
