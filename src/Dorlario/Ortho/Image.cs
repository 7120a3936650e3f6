/*
 * Keeps the three features built for one orthoimage, its sketch, plane and surface, together with
 * its Infos, so they can be selected or deleted as a group. Select works only once all three are
 * set. It replaces the current selection with the sketch and then appends the plane and the
 * surface.
 */
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace Dorlario.Ortho
{
    public class Image
    {
        ISldWorks iSwApp;
        Infos infos; 
        Feature sketch;
        Feature plane;
        Feature refPlane;

        public Image(ISldWorks iSwApp, Infos infos)
        {
            this.iSwApp = iSwApp;
            this.infos = infos;            
        }

        public void Delete()
        {
            ModelDoc2 modelDoc = (ModelDoc2)iSwApp.ActiveDoc;
            // EditDelete removes the sketch, the plane and the surface, which Select has made the
            // whole selection.
            if (Select()) modelDoc.EditDelete();
        }

        public bool Select()
        {
            // If any of the three features is unset, nothing is selected and Delete skips
            // EditDelete.
            if (sketch != null && plane != null && refPlane != null)
            {
                ModelDoc2 modelDoc = (ModelDoc2)iSwApp.ActiveDoc;
                sketch.Select2(false, -1);
                plane.Select2(true, -1);
                refPlane.Select2(true, -1);
                return true;
            }

            return false;
        }

        public Infos Infos
        {
            get { return infos; }
        } 
       
        public Feature Sketch 
        {
            get { return sketch; }
            set { sketch = value; }
        }

        public Feature Plane
        {
            get { return plane; }
            set { plane = value; }
        }

        public Feature RefPlane
        {
            get { return refPlane; }
            set { refPlane = value; }
        }
        
        public void GoTo3D()
        {

        }

        public void GoToMesh()
        {

        }
    }
}
