/*
 * Reacts to events of a part document. The base handler receives the model and the add-in, and
 * this class keeps the same document typed as a part. It refreshes the image properties page when
 * the selection becomes a single face, and it detaches its handlers when the document is
 * destroyed.
 */
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorks.Interop.swcommands;
using Licensing;
using System.ComponentModel;

namespace Dorlario
{
    [LicenseProvider(typeof(Licensing.LicenseStateStore))]
    public class PartEventHandler : DocumentEventHandler
    {

        #region Attributes
        PartDoc doc;
        #endregion

        #region Constructor

        static PartEventHandler()
        {
            LicenseManager.Validate(typeof(PartEventHandler));
        }

        public PartEventHandler(ModelDoc2 modDoc, SwAddin addin)
            : base(modDoc, addin)
        {
            // The base constructor runs first and sets document, so this cast throws if the model
            // is not a part.
            doc = (PartDoc)document;
        }

        #endregion

        #region Events

        public int OnDestroy()
        {
            DetachEventHandlers();

            return 0;
        }

        public int OnNewSelection()
        {
            ModelDoc2 currDoc = (ModelDoc2)this.doc;
            ISelectionMgr selMgr = currDoc.SelectionManager;
            if (currDoc != null)
            {
                ISelectionMgr swSelectionMgr = (ISelectionMgr)currDoc.SelectionManager;
                // Mark -1 counts selections whatever their mark. Only exactly one selected object
                // leads to a refresh, so an empty or multiple selection leaves the page as it is.
                int selectionsCount = swSelectionMgr.GetSelectedObjectCount2(-1);
                if (selectionsCount == 1)
                {
                    // Selection indexes start at 1, so this reads the type of the only selected
                    // object.
                    swSelectType_e selType = (swSelectType_e)swSelectionMgr.GetSelectedObjectType3(1, -1);

                    switch (selType)
                    {
                        case swSelectType_e.swSelFACES:
                            // Mis à jour des valeurs sur les barres de défilement et numéros pour la face sélectionnée
                            userAddin.UI.ImagePropertiesPage.UpdateControls();
                            break;
                    }
                }
            }

            return 0;
        }

        public int OnStorageLoading()
        {
            return 0;
        }

        public int OnStorageSaving()
        {
            return 0;
        }

        #endregion

    }
}
