/*
 * Runs a copy from an opened source document into the active document in Revit's API context. A
 * caller passes the source document, the copy action and options to SetAction, which also raises
 * the external event. Revit later calls Execute. Execute runs the action in a named transaction,
 * or without one on request, then closes the source document unsaved and shows the result message.
 */
using System;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Lannevel.Revit
{
    public class CopyEvent : IExternalEventHandler
    {
        private Action<Document, Document> doAction;
        private readonly ExternalEvent exEvent;
        private string resultMessage;
        private Document sourceDoc;
        private string tName;
        private bool runInTransaction;

        public CopyEvent()
        {
            exEvent = ExternalEvent.Create(this);
        }

        public void Execute(UIApplication app)
        {
            if (doAction != null)
            {
                var targetDoc = app.ActiveUIDocument.Document;
                try
                {
                    // Turning the transaction off lets actions that start their own transactions
                    // run, because Revit does not allow one transaction to start inside another.
                    if (runInTransaction)
                    {
                        using (var t = new Transaction(targetDoc, tName))
                        {
                            t.Start();
                            doAction(sourceDoc, targetDoc);
                            t.Commit();
                        }
                    }
                    else
                    {
                        doAction(sourceDoc, targetDoc);
                    }
                }
                finally
                {
                    // Closed without saving, even when the action throws, so no action or caller
                    // may use sourceDoc after this point.
                    sourceDoc.Close(false);
                }
                if(resultMessage!=null)
                    MessageBox.Show(resultMessage, "LanneVel");
            }
        }

        public string GetName()
        {
            return "CopyEvent";
        }

        /// <summary>
        /// Calling again before Revit runs Execute overwrites the stored action and document;
        /// passing null as resultMsg suppresses the message box.
        /// </summary>
        public void SetAction(Document sourceDoc, Action<Document, Document> doAction,
            string tName = "CopyEvent", string resultMsg = "Генерация спецификации завершена!",
            bool runInTransaction = true)
        {
            this.doAction = doAction;
            this.sourceDoc = sourceDoc;
            this.tName = tName;
            this.runInTransaction = runInTransaction;
            resultMessage = resultMsg;
            exEvent.Raise();
        }
    }
}
