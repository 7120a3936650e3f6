/*
 * Runs as a SolidWorks add-in: the static constructor checks the licence before any instance is
 * used, ConnectToSW stores the host and cookie, builds the UserInterface and subscribes to
 * application events, and DisconnectFromSW undoes these steps. Each open part document gets one
 * PartEventHandler, kept in openDocs. Document change and load events rescan every open document,
 * and a new-file event attaches only the new one. Handlers take themselves out of openDocs through
 * DetachModelEventHandler.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swpublished;
using Dorlario.UI;

namespace Dorlario
{
    /// <summary>
    /// The add-in class that the host loads: it keeps the host application, builds the user
    /// interface and follows the part documents.
    /// </summary>
    [LicenseProvider(typeof(Licensing.LicenseStateStore))]
    public class SwAddin : ISwAddin
    {
        private const string PROJECT_NAME = "Dorlario";

        private ISldWorks iSwApp;
        private SldWorks swEvents;
        private int addinID;
        private UserInterface ui;
        /// <summary>
        /// Holds one handler per part document; the ContainsKey check keeps repeated scans from
        /// hooking a document twice.
        /// </summary>
        private Dictionary<ModelDoc2, DocumentEventHandler> openDocs = new Dictionary<ModelDoc2, DocumentEventHandler>();

        static SwAddin()
        {
            // LicenseManager.Validate asks the provider named in the LicenseProvider attribute and
            // throws LicenseException when it gets no valid licence, so the type cannot be
            // initialised and the add-in does not load.
            LicenseManager.Validate(typeof(SwAddin));
        }

        public bool ConnectToSW(object ThisSW, int Cookie)
        {
            iSwApp = (ISldWorks)ThisSW;
            addinID = Cookie;
            // Registers this object so that the command callbacks named by string,
            // ControlDispatcher and EnableControl, are called on it.
            iSwApp.SetAddinCallbackInfo2(0, this, addinID);

            ui = new UserInterface(iSwApp, addinID, PROJECT_NAME);

            swEvents = (SldWorks)iSwApp;
            swEvents.ActiveModelDocChangeNotify += OnDocChange;
            swEvents.DocumentLoadNotify2 += OnDocLoad;
            swEvents.FileNewNotify2 += OnFileNew;
            // Documents that were already open before the add-in loaded raise no load event, so
            // they are hooked here.
            AttachToOpenDocuments();
            return true;
        }

        public bool DisconnectFromSW()
        {
            ui.RemoveCommandMgr();
            ui.RemoveTaskPanels();

            swEvents.ActiveModelDocChangeNotify -= OnDocChange;
            swEvents.DocumentLoadNotify2 -= OnDocLoad;
            swEvents.FileNewNotify2 -= OnFileNew;
            // Iterates over a copy because DetachEventHandlers calls DetachModelEventHandler,
            // which removes entries from openDocs, and changing the dictionary during the loop
            // would throw.
            foreach (DocumentEventHandler handler in new List<DocumentEventHandler>(openDocs.Values))
            {
                handler.DetachEventHandlers();
            }
            iSwApp = null;
            return true;
        }

        #region Callbacks named in UserInterface.AddCommandMgr

        public void ControlDispatcher(string data)
        {
            ui.ControlDispatcher(data);
        }

        /// <summary>
        /// 1 enables the command: a document must be open and the licence state must allow it.
        /// </summary>
        public int EnableControl()
        {
            // Both checks must return 1; for example, EnablePPage 1 and IsAddinEnabled 0 gives 0.
            return ui.EnablePPage() == 1 && ui.IsAddinEnabled == 1 ? 1 : 0;
        }

        #endregion

        #region Document events

        private void AttachToOpenDocuments()
        {
            ModelDoc2 doc = (ModelDoc2)iSwApp.GetFirstDocument();
            while (doc != null)
            {
                AttachModelDocEventHandler(doc);
                doc = (ModelDoc2)doc.GetNext();
            }
        }

        private void AttachModelDocEventHandler(ModelDoc2 doc)
        {
            // Only part documents get a handler, since DocumentEventHandler casts the document to
            // PartDoc.
            if (doc is PartDoc && !openDocs.ContainsKey(doc))
            {
                DocumentEventHandler handler = new PartEventHandler(doc, this);
                handler.AttachEventHandlers();
                openDocs.Add(doc, handler);
            }
        }

        public void DetachModelEventHandler(ModelDoc2 doc)
        {
            openDocs.Remove(doc);
        }

        private int OnDocChange()
        {
            AttachToOpenDocuments();
            return 0;
        }

        private int OnDocLoad(string docTitle, string docPath)
        {
            AttachToOpenDocuments();
            return 0;
        }

        private int OnFileNew(object newDoc, int docType, string templateName)
        {
            // The new document is attached directly, without scanning every document.
            AttachModelDocEventHandler((ModelDoc2)newDoc);
            return 0;
        }

        #endregion

        public ISldWorks SwApp
        {
            get { return iSwApp; }
        }

        public UserInterface UI
        {
            get { return ui; }
        }
    }
}
