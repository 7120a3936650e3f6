/*
 * Collects the decal objects applied to the faces the user has selected in the active SolidWorks
 * document. The result holds one entry per face decal found, in selection order.
 */
using SolidWorks.Interop.sldworks;
using System.Collections.Generic;

namespace Dorlario.UI
{
    public static class Drawing
    {
        public static List<Decal> GetSelectedDecals(ISldWorks iSwApp)
        {
            ModelDoc2 modelDoc = (ModelDoc2)iSwApp.ActiveDoc;
            ModelDocExtension extension = modelDoc.Extension;
            SelectionMgr selectionMgr = (SelectionMgr)modelDoc.SelectionManager;

            List<Decal> decals = new List<Decal>();

            // Mark -1 counts selections of every mark. The loop below is 1-based because the
            // selection manager numbers its items from 1, so i runs from 1 to selectedCount.
            int selectedCount = selectionMgr.GetSelectedObjectCount2(-1);

            for (int i = 1; i <= selectedCount; i++)
            {
                object selected = selectionMgr.GetSelectedObject6(i, -1);

                if (selected is Face2)
                {
                    Face2 face = (Face2)selected;
                    int decalsCount = face.GetDecalsCount();

                    if (decalsCount > 0)
                    {
                        object[] decalProperties = face.GetAllDecalProperties();

                        if (decalProperties != null)
                        {
                            for (int j = 0; j < decalProperties.Length; j++)
                            {
                                FaceDecalProperties properties = decalProperties[j] as FaceDecalProperties;
                                // A decal shared by two selected faces is looked up and added once
                                // per face, so the list can hold duplicates.
                                Decal decal = extension.GetDecal(properties.TextureFilenameID, "Default");
                                decals.Add(decal);
                            }
                        }
                    }
                }
            }

            return decals;
        }
    }
}
