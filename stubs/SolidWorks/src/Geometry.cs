// Stand-in for the CAD host's API: feature-tree, sketch, body, face, decal and camera objects kept in memory.
using System;
using System.Collections.Generic;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    /// <summary>A node of a document's feature tree (ordered list held by the document).</summary>
    public class FeatureNode : Feature
    {
        private string name;
        private readonly Dictionary<int, bool> uiStates = new Dictionary<int, bool>();

        public FeatureNode(PartDocument doc, string name, string typeName)
        {
            Document = doc;
            this.name = name;
            TypeName = typeName;
            Visible = true;
        }

        public PartDocument Document { get; private set; }
        public string TypeName { get; private set; }
        /// <summary>False once hidden in the graphics area (BlankRefGeom / BlankSketch).</summary>
        public bool Visible { get; set; }
        /// <summary>For folders: the matching end marker; for end markers: the folder.</summary>
        public FeatureNode Partner { get; internal set; }
        public bool IsEndTag { get; internal set; }

        public virtual string Name
        {
            get { return name; }
            set
            {
                name = value;
                if (!IsEndTag && Partner != null) Partner.name = value + "___EndTag___";
            }
        }

        public string GetTypeName2() { return TypeName; }

        public object GetNextFeature()
        {
            int i = Document.FeatureList.IndexOf(this);
            if (i < 0 || i + 1 >= Document.FeatureList.Count) return null;
            return Document.FeatureList[i + 1];
        }

        public bool Select2(bool append, int mark) { return Document.Selection.Add(this, append, mark, null); }
        public bool DeSelect() { return Document.Selection.Remove(this); }
        public void SetUIState(int stateType, bool flag) { uiStates[stateType] = flag; }
        public bool GetUIState(int stateType) { bool v; return uiStates.TryGetValue(stateType, out v) && v; }
        public bool IsHiddenInFeatureManager { get { return GetUIState((int)swUIStates_e.swIsHiddenInFeatureMgr); } }
        public virtual object GetFaces() { return null; }
        public virtual object GetBody() { return null; }
        public virtual object GetSpecificFeature2() { return this; }
        public override string ToString() { return TypeName + ":" + Name; }
    }

    public class SketchFeature : FeatureNode, Sketch
    {
        public SketchFeature(PartDocument doc, string name, bool is3D, PlaneFeature plane)
            : base(doc, name, is3D ? "3DProfileFeature" : "ProfileFeature")
        {
            Is3D = is3D;
            Plane = plane;
        }

        public bool Is3D { get; private set; }
        public PlaneFeature Plane { get; private set; }
        public List<SketchPointImpl> Points { get; } = new List<SketchPointImpl>();
        public List<SketchLine> Lines { get; } = new List<SketchLine>();

        public object GetSketchPoints2()
        {
            if (Points.Count == 0) return null;
            return Points.ConvertAll(p => (object)p).ToArray();
        }

        public int GetSketchPointsCount2() { return Points.Count; }

        public object GetSketchSegments()
        {
            if (Lines.Count == 0) return null;
            return Lines.ConvertAll(l => (object)l).ToArray();
        }

        internal SketchPointImpl AddPoint(double x, double y, double z)
        {
            var p = new SketchPointImpl(this, x, y, z);
            Points.Add(p);
            return p;
        }
    }

    public class SketchPointImpl : SketchPoint
    {
        public SketchPointImpl(SketchFeature sketch, double x, double y, double z) { Sketch = sketch; X = x; Y = y; Z = z; }
        public SketchFeature Sketch { get; private set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public bool Select4(bool append, SelectData data) { return Sketch.Document.Selection.Add(this, append, data == null ? 0 : data.Mark, null); }
        public bool Select2(bool append, int mark) { return Sketch.Document.Selection.Add(this, append, mark, null); }
    }

    public class SketchLine : SketchSegment
    {
        public SketchLine(SketchPointImpl start, SketchPointImpl end) { Start = start; End = end; }
        public SketchPointImpl Start { get; private set; }
        public SketchPointImpl End { get; private set; }
    }

    public class PlaneFeature : FeatureNode, RefPlane
    {
        public PlaneFeature(PartDocument doc, string name, double[] origin, double[] normal)
            : base(doc, name, "RefPlane")
        {
            Origin = origin;
            Normal = normal;
        }

        public double[] Origin { get; private set; }
        /// <summary>Unit normal.</summary>
        public double[] Normal { get; private set; }

        internal double[] Project(double x, double y, double z)
        {
            double d = (x - Origin[0]) * Normal[0] + (y - Origin[1]) * Normal[1] + (z - Origin[2]) * Normal[2];
            return new[] { x - d * Normal[0], y - d * Normal[1], z - d * Normal[2] };
        }
    }

    /// <summary>A planar surface feature made by InsertPlanarRefSurface: one face on one surface body.</summary>
    public class SurfaceFeature : FeatureNode
    {
        public SurfaceFeature(PartDocument doc, string name, SketchFeature sketch, List<double[]> corners)
            : base(doc, name, "PlanarSurface")
        {
            Sketch = sketch;
            Body = new BodyImpl(doc, name, this);
            Face = new FaceImpl(Body, corners);
            Body.Face = Face;
        }

        public SketchFeature Sketch { get; private set; }
        /// <summary>Features absorbed by this one (its sketch).</summary>
        public List<FeatureNode> Absorbed { get; } = new List<FeatureNode>();
        public BodyImpl Body { get; private set; }
        public FaceImpl Face { get; private set; }
        public override object GetFaces() { return new object[] { Face }; }
        public override object GetBody() { return Body; }
    }

    public class BodyFolderFeature : FeatureNode, BodyFolder
    {
        public BodyFolderFeature(PartDocument doc, string name, string typeName) : base(doc, name, typeName) { }
        public List<BodyImpl> Bodies { get; } = new List<BodyImpl>();
        public override object GetSpecificFeature2() { return this; }
        public int GetBodyCount() { return Bodies.Count; }
        public object[] GetBodies() { return Bodies.Count == 0 ? null : Bodies.ConvertAll(b => (object)b).ToArray(); }
    }

    public class BodyImpl : Body2
    {
        public BodyImpl(PartDocument doc, string name, SurfaceFeature feature) { Document = doc; Name = name; Feature = feature; }
        public PartDocument Document { get; private set; }
        public string Name { get; private set; }
        public SurfaceFeature Feature { get; private set; }
        public FaceImpl Face { get; internal set; }
        public object MaterialPropertyValues2 { get; set; }
        public bool Select2(bool append, SelectData data) { return Document.Selection.Add(this, append, data == null ? 0 : data.Mark, null); }
    }

    public class FaceImpl : Face2
    {
        public FaceImpl(BodyImpl body, List<double[]> corners) { Body = body; Corners = corners; }
        public BodyImpl Body { get; private set; }
        public List<double[]> Corners { get; private set; }
        public List<DecalImpl> Decals { get; } = new List<DecalImpl>();
        public object GetBody() { return Body; }
        public int GetDecalsCount() { return Decals.Count; }
        public object[] GetAllDecalProperties()
        {
            if (Decals.Count == 0) return null;
            return Decals.ConvertAll(d => (object)new FaceDecalPropertiesImpl(d.DecalID)).ToArray();
        }
    }

    public class FaceDecalPropertiesImpl : FaceDecalProperties
    {
        public FaceDecalPropertiesImpl(int id) { TextureFilenameID = id; }
        public int TextureFilenameID { get; private set; }
    }

    /// <summary>A decal; the same object is its render material.</summary>
    public class DecalImpl : Decal, RenderMaterial
    {
        public List<object> Entities { get; } = new List<object>();
        public int DecalID { get; internal set; }
        public int MaskType { get; set; }
        public double CenterX { get; private set; }
        public double CenterY { get; private set; }
        public double CenterZ { get; private set; }

        public bool AddEntity(object entity)
        {
            if (entity == null || Entities.Contains(entity)) return false;
            Entities.Add(entity);
            return true;
        }

        public bool SetCenterPoint2(double x, double y, double z) { CenterX = x; CenterY = y; CenterZ = z; return true; }
        public bool GetCenterPoint2(out double x, out double y, out double z) { x = CenterX; y = CenterY; z = CenterZ; return true; }
        public string FileName { get; set; }
        public string TextureFilename { get; set; }
        public int MappingType { get; set; }
        public bool FixedAspectRatio { get; set; }
        public bool AccurateReflections { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double XPosition { get; set; }
        public double YPosition { get; set; }
        public double Brightness { get; set; }
        public double Ambient { get; set; }
        public double Emission { get; set; }
        public double Diffuse { get; set; }
        public double Transparency { get; set; }
    }

    public class CameraImpl : Camera
    {
        public CameraImpl(string name) { Name = name; }
        public string Name { get; private set; }
        public int Type { get; set; }
        public bool TargetPointBySelection { get; set; }
        public int PositionType { get; set; }
    }

    public class SelectDataImpl : SelectData { public int Mark { get; set; } }

    public class ModelViewImpl : ModelView
    {
        public ModelViewImpl(PartDocument doc) { Document = doc; }
        public PartDocument Document { get; private set; }
        public event DModelViewEvents_DestroyNotify2EventHandler DestroyNotify2;
        public event DModelViewEvents_RepaintNotifyEventHandler RepaintNotify;
        public object GetNext()
        {
            int i = Document.Views.IndexOf(this);
            return i >= 0 && i + 1 < Document.Views.Count ? Document.Views[i + 1] : null;
        }
        /// <summary>Host side: raise RepaintNotify.</summary>
        public int RaiseRepaint(int repaintType) { var h = RepaintNotify; return h == null ? 0 : h(repaintType); }
        /// <summary>Host side: raise DestroyNotify2.</summary>
        public int RaiseDestroy(int destroyType) { var h = DestroyNotify2; return h == null ? 0 : h(destroyType); }
    }
}
