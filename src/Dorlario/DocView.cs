/*
 * Represents one model view of a document for the SolidWorks add-in. The constructor stores the
 * add-in, its application object, the view and the owning document handler. The view callbacks
 * answer every destroy or repaint notice with 0 and do nothing else. A static constructor checks
 * the license once, before the type is first used.
 */
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System.Windows.Forms;
using Licensing;
using System.ComponentModel;

namespace Dorlario
{
    [LicenseProvider(typeof(Licensing.LicenseStateStore))]
    public class DocView
    {
        #region Attributes

        ISldWorks iSwApp;
        SwAddin userAddin;
        ModelView mView;
        DocumentEventHandler parent;

        #endregion

        #region Constructor

        /// <summary>
        /// This runs once per application domain. If LicenseManager.Validate throws, the type
        /// initializer fails and no DocView can be created.
        /// </summary>
        static DocView()
        {
            LicenseManager.Validate(typeof(DocView));
        }

        /// <summary>
        /// Constructeur DocView
        /// </summary>
        /// <param name="addin">Application principale</param>
        /// <param name="mv">Objet view qui doit appartenir au document documentHandler</param>
        /// <param name="doc">Objet document</param>
        public DocView(SwAddin addin, IModelView mv, DocumentEventHandler doc)
        {
            userAddin = addin;
            this.mView = (ModelView)mv;
            iSwApp = userAddin.SwApp;
            parent = doc;
        }

        #endregion

        #region Events

        public int OnDestroy(int destroyType)
        {
            switch (destroyType)
            {
                case (int)swDestroyNotifyType_e.swDestroyNotifyDestroy:
                    return 0;
                case (int)swDestroyNotifyType_e.swDestroyNotifyHidden:
                    return 0;
            }
            return 0;
        }

        public int OnRepaint(int repaintType)
        {
            return 0;
        }

        #endregion
    }
}
