/*
 * Hooks a part document's selection, destroy, storage load and storage save events to the handlers
 * of its PartEventHandler subclass, and gives each of the document's model views a DocView that
 * gets that view's destroy and repaint events. Detaching removes every hook that attaching added,
 * clears the view map and asks the add-in to drop the document from its list.
 */
using System.Collections.Generic;
using SolidWorks.Interop.sldworks;

namespace Dorlario
{
    /// <summary>
    /// Base of a document's event handler: hooks the part's events to the subclass's handlers and
    /// each model view to a DocView.
    /// </summary>
    public class DocumentEventHandler
    {
        protected ModelDoc2 document;
        protected SwAddin userAddin;
        /// <summary>
        /// Maps each hooked view to its DocView, so detaching unhooks the same handler objects and
        /// attaching skips views that are already hooked.
        /// </summary>
        protected Dictionary<ModelView, DocView> openModelViews = new Dictionary<ModelView, DocView>();

        public DocumentEventHandler(ModelDoc2 modDoc, SwAddin addin)
        {
            document = modDoc;
            userAddin = addin;
        }

        public virtual bool AttachEventHandlers()
        {
            PartEventHandler part = this as PartEventHandler;
            PartDoc partDoc = (PartDoc)document;
            partDoc.NewSelectionNotify += new DPartDocEvents_NewSelectionNotifyEventHandler(part.OnNewSelection);
            partDoc.DestroyNotify += new DPartDocEvents_DestroyNotifyEventHandler(part.OnDestroy);
            partDoc.LoadFromStorageNotify += new DPartDocEvents_LoadFromStorageNotifyEventHandler(part.OnStorageLoading);
            partDoc.SaveToStorageNotify += new DPartDocEvents_SaveToStorageNotifyEventHandler(part.OnStorageSaving);

            // Walks the views from the first through GetNext until it gets null; a repeat call
            // adds only views that are not yet in the map.
            ModelView view = (ModelView)document.GetFirstModelView();
            while (view != null)
            {
                if (!openModelViews.ContainsKey(view))
                {
                    DocView docView = new DocView(userAddin, view, this);
                    view.DestroyNotify2 += new DModelViewEvents_DestroyNotify2EventHandler(docView.OnDestroy);
                    view.RepaintNotify += new DModelViewEvents_RepaintNotifyEventHandler(docView.OnRepaint);
                    openModelViews.Add(view, docView);
                }
                view = (ModelView)view.GetNext();
            }
            return true;
        }

        public virtual bool DetachEventHandlers()
        {
            PartEventHandler part = this as PartEventHandler;
            PartDoc partDoc = (PartDoc)document;
            // A new delegate removes the one added in AttachEventHandlers because delegates
            // compare equal when their target and method match.
            partDoc.NewSelectionNotify -= new DPartDocEvents_NewSelectionNotifyEventHandler(part.OnNewSelection);
            partDoc.DestroyNotify -= new DPartDocEvents_DestroyNotifyEventHandler(part.OnDestroy);
            partDoc.LoadFromStorageNotify -= new DPartDocEvents_LoadFromStorageNotifyEventHandler(part.OnStorageLoading);
            partDoc.SaveToStorageNotify -= new DPartDocEvents_SaveToStorageNotifyEventHandler(part.OnStorageSaving);

            foreach (KeyValuePair<ModelView, DocView> pair in openModelViews)
            {
                pair.Key.DestroyNotify2 -= new DModelViewEvents_DestroyNotify2EventHandler(pair.Value.OnDestroy);
                pair.Key.RepaintNotify -= new DModelViewEvents_RepaintNotifyEventHandler(pair.Value.OnRepaint);
            }
            openModelViews.Clear();
            // The add-in removes this document from openDocs, so a later scan can hook it again
            // with a new handler.
            userAddin.DetachModelEventHandler(document);
            return true;
        }
    }
}
