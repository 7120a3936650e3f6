/*
 * Turns one orthoimage description into geometry in the active SolidWorks document and lays its
 * tiles over that geometry as decals. Create runs a fixed sequence. CreatePlane puts three
 * bounding-box corners into a 3D sketch, builds a plane through them and converts the points into
 * a new sketch on that plane. GetSketchPointsCoordinates and DrawRectangle then turn those points
 * into a parallelogram and a planar surface, AddDecal maps each tile onto the surface, and
 * AddComponentsToFolder applies the visibility settings. Each step works on the active document
 * and on the sketch or selection left by the step before it.
 */
using System;
using System.Collections.Generic;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Dorlario.UI;

using Ixvovia;

namespace Dorlario.Ortho
{
    public class Creator
    {
        ISldWorks iSwApp;
        UserInterface uiMgr; 

        /// <summary>
        /// These two flags are copied from the settings at the start of every Create call and are
        /// read only by AddComponentsToFolder.
        /// </summary>
        bool IsComponentsChecked;
        bool IsSketchGeometry;

        public Creator(ISldWorks iSwApp, UserInterface uiMgr)
        {
            this.iSwApp = iSwApp;
            this.uiMgr = uiMgr;
        }

        /// <summary>
        /// Returns null as soon as the plane, the surface or the surface feature cannot be
        /// obtained, before any decal is added. Tiles are processed in the order Infos.Tiles yields
        /// them.
        /// </summary>
        public Image Create(Infos orthoInfos)
        {           
            IsComponentsChecked = uiMgr.AppSettings.IsComponentsChecked;
            IsSketchGeometry = uiMgr.AppSettings.IsSketchGeometryChecked;
            Image orthoImage = new Image(iSwApp, orthoInfos);

            if (!CreatePlane(orthoImage)) return null;
           
            List<Point3D> points = GetSketchPointsCoordinates();            
            if (!DrawRectangle(points)) return null;

            // AddDecal reads this feature's faces and AddComponentsToFolder its body, so a null
            // here stops creation before either of them runs.
            orthoImage.RefPlane = TreeFolder.GetSelectedObject < Feature>(iSwApp, 1);
            if (orthoImage.RefPlane == null) return null;

            // The sketch and the plane carry the same file name with "-sk" and "-pl" appended, so
            // all three features of one image share a prefix.
            orthoImage.RefPlane.Name = orthoInfos.FileName;

            foreach (Tile tile in orthoInfos.Tiles)
            {
                AddDecal(orthoImage, tile);
            } 
          
            AddComponentsToFolder(orthoImage);

            return orthoImage;
        }

        /// <summary>
        /// Builds the plane from the top-left, bottom-left and bottom-right corners and leaves a
        /// new sketch on it open for the next steps. Returns false only when the plane cannot be
        /// created, and the 3D sketch already exists by then.
        /// </summary>
        bool CreatePlane(Image orthoImage)
        {
            ModelDoc2 modelDoc = (ModelDoc2)iSwApp.ActiveDoc;

            modelDoc.ShowNamedView2("", (int)swStandardViews_e.swIsometricView);
            modelDoc.SketchManager.Insert3DSketch(true);
            Sketch sketch = modelDoc.SketchManager.ActiveSketch;
            orthoImage.Sketch = sketch as Feature;
            orthoImage.Sketch.Name = orthoImage.Infos.FileName + "-sk";

            SketchPoint skPoint1 = modelDoc.CreatePoint2(orthoImage.Infos.BoundingBox.TopLeftCorner.X,
                                                            orthoImage.Infos.BoundingBox.TopLeftCorner.Y,
                                                            orthoImage.Infos.BoundingBox.TopLeftCorner.Z);

            SketchPoint skPoint2 = modelDoc.CreatePoint2(orthoImage.Infos.BoundingBox.BottomLeftCorner.X,
                                                            orthoImage.Infos.BoundingBox.BottomLeftCorner.Y,
                                                            orthoImage.Infos.BoundingBox.BottomLeftCorner.Z);

            SketchPoint skPoint3 = modelDoc.CreatePoint2(orthoImage.Infos.BoundingBox.BottomRightCorner.X,
                                                            orthoImage.Infos.BoundingBox.BottomRightCorner.Y,
                                                            orthoImage.Infos.BoundingBox.BottomRightCorner.Z);

            // Calling Insert3DSketch again leaves the 3D sketch, so its points can be selected as
            // references for the plane.
            modelDoc.SketchManager.Insert3DSketch(true);

            SelectData selData = (SelectData)modelDoc.SelectionManager.CreateSelectData();
            skPoint1.Select4(true, selData);
            skPoint2.Select4(true, selData);
            skPoint3.Select4(true, selData);

            RefPlane refPlane = modelDoc.CreatePlaneThru3Points3(true);
            if (refPlane == null) return false;
            
            orthoImage.Plane = refPlane as Feature;
            orthoImage.Plane.Name = orthoImage.Infos.FileName + "-pl";

            // The plane must be selected at this point so that InsertSketch in ConvertSketchPoint
            // opens the new sketch on it.
            orthoImage.Plane.Select2(true, 0);
            ConvertSketchPoint(skPoint1, skPoint2, skPoint3);

            return true;
        }

        /// <summary>
        /// Opens a sketch on the selected plane, selects the three 3D-sketch points and converts
        /// them into it with SketchUseEdge2. The sketch stays open, because
        /// GetSketchPointsCoordinates and DrawRectangle work on it next.
        /// </summary>
        void ConvertSketchPoint(SketchPoint SkPoint1,
                                SketchPoint SkPoint2,
                                SketchPoint SkPoint3)
        {      
            ModelDoc2 modelDoc = (ModelDoc2)iSwApp.ActiveDoc;
            
            modelDoc.SketchManager.InsertSketch(true);
            SkPoint1.Select2(true, 0);
            SkPoint2.Select2(true, 1);
            SkPoint3.Select2(true, 2);
            modelDoc.SketchManager.SketchUseEdge2(false);
            modelDoc.ClearSelection2(true);
        }

        /// <summary>
        /// Returns the points of the active sketch in the order GetSketchPoints2 gives them. If the
        /// sketch reports no point array, the list is empty.
        /// </summary>
        List<Point3D> GetSketchPointsCoordinates()
        {
            ModelDoc2 modelDoc = (ModelDoc2)iSwApp.ActiveDoc;
            Sketch sketch = (Sketch)modelDoc.GetActiveSketch2();
            object vPts = sketch.GetSketchPoints2();
            int nPts = sketch.GetSketchPointsCount2();

            SketchPoint skPoint;
            List<Point3D> points = new List<Point3D>();

            if (vPts is object[])
            {
                object[] skPts = vPts as object[];
                foreach (object skPt in skPts)
                { 
                    skPoint = (SketchPoint)skPt;
                    points.Add(new Point3D(skPoint.X, skPoint.Y, skPoint.Z));
                }
            }

            return points;
        }

        /// <summary>
        /// Takes the first three points, in list order, as corners of a parallelogram, so at least
        /// three are required. It then builds a planar surface from the sketch, and a failed
        /// insertion makes Create stop.
        /// </summary>
        public bool DrawRectangle(List<Point3D> points)
        {
            ModelDoc2 modelDoc = (ModelDoc2)iSwApp.ActiveDoc;

            object geom;
            geom = (object[])modelDoc.SketchManager.CreateParallelogram(points[0].X, points[0].Y, points[0].Z,
                                                                        points[1].X, points[1].Y, points[1].Z,
                                                                        points[2].X, points[2].Y, points[2].Z);
            modelDoc.ClearSelection2(true);

            
            Sketch activeSketch = (Sketch)modelDoc.GetActiveSketch2();
            if (!modelDoc.InsertPlanarRefSurface()) return false;
           
            return true;
        }

        /// <summary>
        /// Maps one tile image onto the surface's first face and stores the decal ID on the tile.
        /// Width is the tile's bottom edge and Height its left edge; a bottom-left corner of
        /// (0,0,0) and a bottom-right corner of (3,4,0) give a width of 5.
        /// </summary>
        public bool AddDecal(Image orthoImage, Tile tile)
        {
            ModelDoc2 modelDoc = (ModelDoc2)iSwApp.ActiveDoc;

            ModelDocExtension extension = modelDoc.Extension;
                        
            object[] arrFaces = (object[])orthoImage.RefPlane.GetFaces();
            
            Face2 face = (Face2)arrFaces[0];
            Body2 body = (Body2)face.GetBody();
            double[] arrCurrentMaterialPropertyValues = new double[9] {
                         1 // RGB 0 to 1 ambient factor		
                       , 1 // RGB 0 to 1 diffuse factor	
                       , 1 // RGB 0 to 1 specular color factor	
                       , 0 // RGB 0 to 1 Emit color factor	
                       , 0 // RGB 0 to 1 transparency factor	
                       , 0 // RGB 0 to 1 specular glossiness factor	
                       , 0 // RGB 0 to 1 Mirror reflectiveness factor	
                       , 1 // RGB 0 to 1 diffuse color factor	
                       , 0 // RGB 0 to 1 additional reflections transparency factor.	
                    };
            body.MaterialPropertyValues2 = arrCurrentMaterialPropertyValues;

            object[] arrAllDecalProps = (object[])face.GetAllDecalProperties();
                        
            modelDoc.ClearSelection2(true);          
            
            Decal decal = (Decal)extension.CreateDecal();
                       
            RenderMaterial matMap = (RenderMaterial)decal;

            matMap.AddEntity(face);
            matMap.SetCenterPoint2(tile.BoundingBox.CenterX, tile.BoundingBox.CenterY, tile.BoundingBox.CenterZ);

            string fileName = System.IO.Path.Combine(orthoImage.Infos.FolderPath, tile.ImgPath);
            matMap.FileName = fileName;
            matMap.TextureFilename = fileName;
            matMap.MappingType = 0;
            matMap.FixedAspectRatio = true;
            matMap.AccurateReflections = false;
            matMap.Width = Math.Sqrt(Math.Pow(tile.BoundingBox.BottomRightCorner.X - tile.BoundingBox.BottomLeftCorner.X, 2) +
                                     Math.Pow(tile.BoundingBox.BottomRightCorner.Y - tile.BoundingBox.BottomLeftCorner.Y, 2) +
                                     Math.Pow(tile.BoundingBox.BottomRightCorner.Z - tile.BoundingBox.BottomLeftCorner.Z, 2));
            matMap.Height = Math.Sqrt(Math.Pow(tile.BoundingBox.BottomLeftCorner.X - tile.BoundingBox.TopLeftCorner.X, 2) +
                                      Math.Pow(tile.BoundingBox.BottomLeftCorner.Y - tile.BoundingBox.TopLeftCorner.Y, 2) +
                                      Math.Pow(tile.BoundingBox.BottomLeftCorner.Z - tile.BoundingBox.TopLeftCorner.Z, 2));
                       
            BoundingBox imgBB = orthoImage.Infos.BoundingBox;
            Point3D MatTL = imgBB.TopLeftCorner;
            Point3D MatBL = imgBB.BottomLeftCorner;
            Point3D MatTR = imgBB.TopRightCorner;
            double MatCenterX = imgBB.CenterX;
            double MatCenterY = imgBB.CenterY;
            double MatCenterZ = imgBB.CenterZ;

            BoundingBox tileBB = tile.BoundingBox;
            double tileCenterX = tileBB.CenterX;
            double tileCenterY = tileBB.CenterY;
            double tileCenterZ = tileBB.CenterZ;

            // u and v are the tile centre's signed offsets from the image centre along the image's
            // left edge (top to bottom) and top edge (left to right); each is a dot product
            // divided by that edge's length. For example, TL (0,10,0), BL (0,0,0), TR (20,10,0),
            // centre (10,5,0) and tile centre (15,2,0) give u = 30/10 = 3 and v = 100/20 = 5. A
            // zero-length edge yields NaN or infinity.
            double u = ((MatBL.X - MatTL.X) * (tileCenterX - MatCenterX)
                      + (MatBL.Y - MatTL.Y) * (tileCenterY - MatCenterY)
                      + (MatBL.Z - MatTL.Z) * (tileCenterZ - MatCenterZ))
                      / Math.Sqrt(Math.Pow((MatBL.X - MatTL.X), 2) +
                                  Math.Pow((MatBL.Y - MatTL.Y), 2) +
                                  Math.Pow((MatBL.Z - MatTL.Z), 2));

            double v = ((MatTR.X - MatTL.X) * (tileCenterX - MatCenterX)
                      + (MatTR.Y - MatTL.Y) * (tileCenterY - MatCenterY)
                      + (MatTR.Z - MatTL.Z) * (tileCenterZ - MatCenterZ))
                      / Math.Sqrt(Math.Pow((MatTR.X - MatTL.X), 2) +
                                  Math.Pow((MatTR.Y - MatTL.Y), 2) +
                                  Math.Pow((MatTR.Z - MatTL.Z), 2));

            // Y is negated because u grows downward, so the example tile lands at X 5 and Y -3.
            matMap.XPosition = v;
            matMap.YPosition = -u;
                 
            int decalId;

            extension.AddDecal(decal, out decalId);
            tile.DecalID = decalId;

            modelDoc.ClearSelection2(true);
            uiMgr.ProgressBar.Update();

            return true;
        }

        /// <summary>
        /// Without sketch geometry, the plane and the sketch are blanked and the surface body gets
        /// the material values used in AddDecal. Without components, all three features are hidden
        /// in the FeatureManager tree. The selection is cleared in every case.
        /// </summary>
        void AddComponentsToFolder(Image orthoImage)
        {
            ModelDoc2 modelDoc = (ModelDoc2)iSwApp.ActiveDoc;

            if (!IsSketchGeometry)
            {
                orthoImage.Plane.Select2(true, -1);
                orthoImage.Sketch.Select2(true, -1);

                modelDoc.BlankRefGeom();
                modelDoc.BlankSketch();

                Body2 body = (Body2)orthoImage.RefPlane.GetBody();
                double[] arrCurrentMaterialPropertyValues = new double[9] {
                         1 // RGB 0 to 1 ambient factor		
                       , 1 // RGB 0 to 1 diffuse factor	
                       , 1 // RGB 0 to 1 specular color factor	
                       , 0 // RGB 0 to 1 Emit color factor	
                       , 0 // RGB 0 to 1 transparency factor	
                       , 0 // RGB 0 to 1 specular glossiness factor	
                       , 0 // RGB 0 to 1 Mirror reflectiveness factor	
                       , 1 // RGB 0 to 1 diffuse color factor	
                       , 0 // RGB 0 to 1 additional reflections transparency factor.	
                    };
                body.MaterialPropertyValues2 = arrCurrentMaterialPropertyValues;
            }

            if (!IsComponentsChecked)
            {
                orthoImage.Sketch.SetUIState((int)swUIStates_e.swIsHiddenInFeatureMgr, true);
                orthoImage.Plane.SetUIState((int)swUIStates_e.swIsHiddenInFeatureMgr, true);
                orthoImage.RefPlane.SetUIState((int)swUIStates_e.swIsHiddenInFeatureMgr, true);
            }

            modelDoc.ClearSelection2(true); 
        }
    }
}
