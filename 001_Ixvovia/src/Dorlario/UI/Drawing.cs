using System.Collections.Generic;

using SolidWorks.Interop.sldworks;

namespace Dorlario.UI
{
    /// <summary>
    /// Helpers for reading the current selection in the active document.
    /// </summary>
    public static class Drawing
    {
        public static List< Decal > GetSelectedDecals(ISldWorks iSwApp)
        {
            // This assumes an open document; with none, ActiveDoc is null and this throws.
            ModelDoc2 mdoc = (ModelDoc2)iSwApp.ActiveDoc;
            ModelDocExtension mdocExt = mdoc.Extension;

            SelectionMgr selectionManager = (SelectionMgr)mdoc.SelectionManager;

            List<Decal> decals = new List<Decal>();

            // -1 counts selections across all marks; selection indices are 1-based, hence the loop
            // bounds.
            int selectionCount =  selectionManager.GetSelectedObjectCount2(-1);
            for (int idx = 1; idx <= selectionCount; idx++)
            {
                object selectionObject = selectionManager.GetSelectedObject6(idx, -1);
                if (selectionObject is Face2)
                {
                    Face2 face = (Face2)selectionObject;

                    int decalCount = face.GetDecalsCount();
                    if (decalCount > 0)
                    {
                        object[] decalPropertiesArray = face.GetAllDecalProperties();

                        if (decalPropertiesArray != null)
                        {
                            for (int i = 0; i < decalPropertiesArray.Length; i++)
                            {
                                // Each decal on a selected face is looked up by its texture file
                                // ID in the "Default" configuration; a face shared by several
                                // selections can add the same decal more than once.
                                FaceDecalProperties decalProperties = decalPropertiesArray[i] as FaceDecalProperties;
                                Decal decal = mdocExt.GetDecal(decalProperties.TextureFilenameID, "Default");

                                decals.Add(decal);
                            }
                        }

                    }
                }
            }

            return decals;
        }
    }//class Drawing
}//namespace UI
