/*
 * Static helpers that act on the SolidWorks application's active document, casting ActiveDoc to
 * ModelDoc2 on each call. Feature lookups walk the tree from FirstFeature through GetNextFeature.
 * Selection helpers read the SelectionMgr, whose items are numbered from 1 and counted across all
 * marks by passing -1. AddFolder and Select add to the current selection rather than replace it,
 * while DeselectAll clears selected features and components.
 */
using System.Collections.Generic;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System.Runtime.InteropServices;

namespace Ixvovia
{
    public static class TreeFolder
    {
        #region Static Methods
        
        /// <summary>
        /// Selects each folder by its feature-tree name with type FTRFOLDER, with append set so
        /// earlier selections stay. A name that matches nothing is passed over, because the false
        /// result is ignored.
        /// </summary>
        public static void Select(ISldWorks iSwApp, List<string> featureNames)
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;

            foreach (string featureName in featureNames)
            {
                swModel.Extension.SelectByID2(featureName, "FTRFOLDER",
                    0, 0, 0, true, -1, null, (int)swSelectOption_e.swSelectOptionDefault);
            }
        }

        /// <summary>
        /// Gathers selected Feature and Component2 objects separately and calls DeSelect on each,
        /// so selected items of other types stay selected.
        /// </summary>
        public static void DeselectAll(ISldWorks iSwApp)
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;

            // Walk through the selected features in the current document and deselect them.
            // You do not need to make the feature tree visible.

            List<Feature> swSelectedFeatures = GetSelectedObject<Feature>(iSwApp);

            if (swSelectedFeatures.Count > 0)
            {
                foreach (Feature swSelectedFeature in swSelectedFeatures)
                {
                    swSelectedFeature.DeSelect();
                }
            }

            // Walk through the selection components in the current document and deselect them.
            // You do not need to make the FeatureManager tree visible.

            List<Component2> swSelectedComponents = GetSelectedObject<Component2>(iSwApp);

            if (swSelectedComponents.Count > 0)
            {

                foreach (Component2 swSelectedComponent in swSelectedComponents)
                {

                    swSelectedComponent.DeSelect();

                }

            }

        }

        /// <summary>
        /// Returns the first feature whose name equals name by ordinal, case-sensitive comparison.
        /// Returns null once the walk passes the last feature.
        /// </summary>
        public static Feature GetFeatureByName(ISldWorks iSwApp, string name)
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;

            string featName = null;
            Feature swFeat = (Feature)swModel.FirstFeature();

            while (swFeat != null)
            {
                featName = swFeat.Name;
                if (featName == name)
                {
                    return swFeat;
                }
                swFeat = (Feature)swFeat.GetNextFeature();
            }
            return null;
        }
        /// <summary>
        /// Returns every feature whose GetTypeName2 equals type, in tree order. The list is empty,
        /// not null, when nothing matches.
        /// </summary>
        public static List<Feature> GetFeatureByType(ISldWorks iSwApp, string type)
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;

            List<Feature> list = new List<Feature>();

            Feature swFeat = (Feature)swModel.FirstFeature();

            while (swFeat != null)
            {
                string typeName = swFeat.GetTypeName2();
                if (typeName == type)
                {
                    list.Add(swFeat);
                }
                swFeat = (Feature)swFeat.GetNextFeature();
            }

            return list;
        }

        /// <summary>
        /// Inserts a folder with creationType, renames it and, if select is true, appends it to the
        /// selection. Returns null when the insertion yields no feature or raises SEHException.
        /// </summary>
        public static Feature AddFolder(ISldWorks iSwApp, string folderName, int creationType, bool select = true)
        {
            try
            {
                ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;
                FeatureManager swFeatMgr = swModel.FeatureManager;
                Feature swFeat = (Feature)swFeatMgr.InsertFeatureTreeFolder2(creationType);

                if (swFeat != null)
                {
                    swFeat.Name = folderName;
                    if (select) swFeat.Select2(true, -1);
                    return swFeat;
                }
                else
                {
                    return null;
                }
            }
            catch (SEHException)
            {
                return null;
            }
        }

        /// <summary>
        /// Walks indices 1 through the count and keeps only objects that are T. For example, with a
        /// face, a feature and a component selected, asking for Feature returns a one-item list.
        /// </summary>
        public static List<T> GetSelectedObject<T>(ISldWorks iSwApp)
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;
            SelectionMgr swSelMgr = (SelectionMgr)(swModel.SelectionManager);

            int selCount = (int)(swSelMgr.GetSelectedObjectCount2(-1) + 0.5);
            List<T> objectList = new List<T>();
            for (int i = 1; i <= selCount; i++)
            {
                object selectedObject = swSelMgr.GetSelectedObject6(i, -1);

                if (selectedObject != null && selectedObject is T)
                {
                    objectList.Add((T)selectedObject);
                }
            }

            return objectList;
        }

        /// <summary>
        /// Returns default(T) when nothing is selected or index is outside 1 to the count, such as
        /// 0 or 4 with three items selected. Within range it casts without a type check, so an item
        /// of another type throws InvalidCastException.
        /// </summary>
        public static T GetSelectedObject<T>(ISldWorks iSwApp, int index)
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;
            SelectionMgr swSelMgr = (SelectionMgr)(swModel.SelectionManager);

            int selCount = (int)(swSelMgr.GetSelectedObjectCount2(-1) + 0.5);

            if (selCount == 0 || index < 1 || index > selCount) return default(T);
            
            return (T)(swSelMgr.GetSelectedObject6(index, -1));
        }

        /// <summary>
        /// Returns true as soon as a selected item is a Feature with exactly this name. Selected
        /// items of other types are skipped.
        /// </summary>
        public static bool isSelected(ISldWorks iSwApp, string name)
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;
            SelectionMgr swSelMgr = (SelectionMgr)(swModel.SelectionManager);

            int selCount = (int)(swSelMgr.GetSelectedObjectCount2(-1) + 0.5);
            for (int i = 1; i <= selCount; i++)
            {
                Feature swFeat = swSelMgr.GetSelectedObject6(i, -1) as Feature;

                if (swFeat != null && swFeat.Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion Static Methods
    }
}
