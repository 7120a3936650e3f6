// Stand-in for the CAD host's API: an in-memory part document (feature tree, sketches, selection, decals, storage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    public class PartDocument : ModelDoc2, PartDoc, ModelDocExtension, SketchManager, FeatureManager
    {
        internal readonly List<FeatureNode> FeatureList = new List<FeatureNode>();
        private readonly Dictionary<string, MemoryStorageStream> storages = new Dictionary<string, MemoryStorageStream>();
        private readonly Dictionary<string, int> nameCounters = new Dictionary<string, int>();
        private SketchFeature activeSketch;
        private int nextDecalId = 1;

        public PartDocument(SldWorks app, string title, string pathName)
        {
            Application = app;
            Title = title;
            PathName = pathName ?? "";
            Selection = new SelectionList(this);
            FeatureList.Add(new FeatureNode(this, "Comments", "CommentsFolder"));
            SurfaceBodyFolder = new BodyFolderFeature(this, "Surface Bodies", "SurfaceBodyFolder");
            FeatureList.Add(SurfaceBodyFolder);
            FeatureList.Add(new BodyFolderFeature(this, "Solid Bodies", "SolidBodyFolder"));
            FeatureList.Add(new FeatureNode(this, "Material <not specified>", "MaterialFolder"));
            FeatureList.Add(new PlaneFeature(this, "Front Plane", new double[3], new double[] { 0, 0, 1 }));
            FeatureList.Add(new PlaneFeature(this, "Top Plane", new double[3], new double[] { 0, 1, 0 }));
            FeatureList.Add(new PlaneFeature(this, "Right Plane", new double[3], new double[] { 1, 0, 0 }));
            FeatureList.Add(new FeatureNode(this, "Origin", "OriginProfileFeature"));
            Views.Add(new ModelViewImpl(this));
        }

        #region Host-side state
        public SldWorks Application { get; private set; }
        public string Title { get; set; }
        public string PathName { get; set; }
        public SelectionList Selection { get; private set; }
        public BodyFolderFeature SurfaceBodyFolder { get; private set; }
        public IReadOnlyList<FeatureNode> Features { get { return FeatureList; } }
        public List<ModelViewImpl> Views { get; } = new List<ModelViewImpl>();
        public List<DecalImpl> Decals { get; } = new List<DecalImpl>();
        public List<CameraImpl> Cameras { get; } = new List<CameraImpl>();
        public Dictionary<int, bool> UserPreferenceToggles { get; } = new Dictionary<int, bool>();
        public string CurrentViewName { get; private set; }
        public int CurrentViewId { get; private set; }
        public int RebuildCount { get; private set; }
        public int RedrawCount { get; private set; }
        public int ZoomToFitCount { get; private set; }
        public int SceneGraphUpdateCount { get; private set; }
        public bool IsClosed { get; internal set; }
        /// <summary>Bytes written to a third-party storage stream, or null.</summary>
        public byte[] GetStorageBytes(string name) { MemoryStorageStream s; return storages.TryGetValue(name, out s) ? s.ToArray() : null; }
        public IReadOnlyDictionary<string, MemoryStorageStream> Storages { get { return storages; } }

        public event DPartDocEvents_NewSelectionNotifyEventHandler NewSelectionNotify;
        public event DPartDocEvents_DestroyNotifyEventHandler DestroyNotify;
        public event DPartDocEvents_LoadFromStorageNotifyEventHandler LoadFromStorageNotify;
        public event DPartDocEvents_SaveToStorageNotifyEventHandler SaveToStorageNotify;

        /// <summary>Host side: the user picks an object (face, decal, feature, body...) at a point; raises NewSelectionNotify.</summary>
        public int UserSelect(object entity, double x, double y, double z, bool append = false, int mark = 0)
        {
            Selection.Add(entity, append, mark, new[] { x, y, z });
            return RaiseNewSelection();
        }

        /// <summary>Host side: the user clears the selection; raises NewSelectionNotify.</summary>
        public int UserClearSelection() { Selection.Clear(); return RaiseNewSelection(); }
        public int RaiseNewSelection() { var h = NewSelectionNotify; return h == null ? 0 : h(); }
        public int RaiseSaveToStorage() { var h = SaveToStorageNotify; return h == null ? 0 : h(); }
        public int RaiseLoadFromStorage() { var h = LoadFromStorageNotify; return h == null ? 0 : h(); }
        internal int RaiseDestroy() { var h = DestroyNotify; return h == null ? 0 : h(); }

        public FeatureNode FindFeature(string name) { return FeatureList.FirstOrDefault(f => f.Name == name); }

        private string NextName(string prefix)
        {
            int n;
            nameCounters.TryGetValue(prefix, out n);
            do { n++; } while (FeatureList.Any(f => f.Name == prefix + n));
            nameCounters[prefix] = n;
            return prefix + n;
        }
        #endregion

        #region ModelDoc2
        int ModelDoc2.GetType() { return (int)swDocumentTypes_e.swDocPART; }
        public string GetTitle() { return Title; }
        public string GetPathName() { return PathName; }
        public object GetNext()
        {
            int i = Application.Documents.IndexOf(this);
            return i >= 0 && i + 1 < Application.Documents.Count ? Application.Documents[i + 1] : null;
        }
        public object GetFirstModelView() { return Views.Count > 0 ? Views[0] : null; }
        public ModelDocExtension Extension { get { return this; } }
        public SketchManager SketchManager { get { return this; } }
        public SelectionMgr SelectionManager { get { return Selection; } }
        public FeatureManager FeatureManager { get { return this; } }

        /// <summary>
        /// Only records the view name and id and always returns true. In this stub the displayed
        /// view does not change, unlike SolidWorks, which reorients the view.
        /// </summary>
        public bool ShowNamedView2(string viewName, int viewId) { CurrentViewName = viewName; CurrentViewId = viewId; return true; }

        public SketchPoint CreatePoint2(double x, double y, double z)
        {
            if (activeSketch == null) return null;
            if (!activeSketch.Is3D && activeSketch.Plane != null)
            {
                double[] p = activeSketch.Plane.Project(x, y, z);
                return activeSketch.AddPoint(p[0], p[1], p[2]);
            }
            return activeSketch.AddPoint(x, y, z);
        }

        /// <summary>
        /// The useSketchPoints argument is ignored. Only selected sketch points are used, taking
        /// the first three in selection order. Other selection types cannot define the plane.
        /// </summary>
        public RefPlane CreatePlaneThru3Points3(bool useSketchPoints)
        {
            var pts = new List<double[]>();
            for (int i = 1; i <= Selection.Count; i++)
            {
                var sp = Selection.Get(i) as SketchPointImpl;
                if (sp != null) pts.Add(new[] { sp.X, sp.Y, sp.Z });
            }
            if (pts.Count < 3) return null;
            double[] a = pts[0], b = pts[1], c = pts[2];
            double[] u = { b[0] - a[0], b[1] - a[1], b[2] - a[2] };
            double[] v = { c[0] - a[0], c[1] - a[1], c[2] - a[2] };
            double[] n = { u[1] * v[2] - u[2] * v[1], u[2] * v[0] - u[0] * v[2], u[0] * v[1] - u[1] * v[0] };
            double len = Math.Sqrt(n[0] * n[0] + n[1] * n[1] + n[2] * n[2]);
            if (len < 1e-12) return null;
            var plane = new PlaneFeature(this, NextName("Plane"), a, new[] { n[0] / len, n[1] / len, n[2] / len });
            FeatureList.Add(plane);
            Selection.Clear();
            return plane;
        }

        /// <summary>
        /// The all argument is ignored, and the whole selection list is cleared either way.
        /// </summary>
        public bool ClearSelection2(bool all) { Selection.Clear(); return true; }
        public object GetActiveSketch2() { return activeSketch; }

        public bool InsertPlanarRefSurface()
        {
            SketchFeature sketch = activeSketch;
            if (sketch == null)
                for (int i = 1; i <= Selection.Count && sketch == null; i++) sketch = Selection.Get(i) as SketchFeature;
            if (sketch == null || sketch.Lines.Count < 3) return false;
            var corners = sketch.Lines.Select(l => new[] { l.Start.X, l.Start.Y, l.Start.Z }).ToList();
            activeSketch = null;
            var surface = new SurfaceFeature(this, NextName("Surface-Plane"), sketch, corners);
            int at = FeatureList.IndexOf(sketch);
            FeatureList.Remove(sketch);
            FeatureList.Insert(at < 0 ? FeatureList.Count : at, surface);
            surface.Absorbed.Add(sketch);
            SurfaceBodyFolder.Bodies.Add(surface.Body);
            Selection.Clear();
            Selection.Add(surface, false, 0, null);
            return true;
        }

        public void BlankRefGeom() { foreach (var p in Selection.Objects.OfType<PlaneFeature>()) p.Visible = false; }
        public void BlankSketch() { foreach (var s in Selection.Objects.OfType<SketchFeature>()) s.Visible = false; }
        public object FirstFeature() { return FeatureList.Count > 0 ? FeatureList[0] : null; }
        /// <summary>
        /// Only records the value in UserPreferenceToggles, so no preference takes effect in this
        /// stub.
        /// </summary>
        public void SetUserPreferenceToggle(int preference, bool value) { UserPreferenceToggles[preference] = value; }
        /// <summary>
        /// Only counts calls in RedrawCount, whereas SolidWorks redraws the graphics area.
        /// </summary>
        public void GraphicsRedraw2() { RedrawCount++; }
        /// <summary>
        /// Only counts calls and always returns true. SolidWorks rebuilds the model and reports
        /// whether the rebuild succeeded.
        /// </summary>
        public bool EditRebuild3() { RebuildCount++; return true; }
        /// <summary>
        /// Only counts calls, and no view is zoomed.
        /// </summary>
        public void ViewZoomtofit2() { ZoomToFitCount++; }

        public void EditDelete()
        {
            var doomed = new HashSet<FeatureNode>(Selection.Objects.OfType<FeatureNode>());
            foreach (var f in doomed.ToList())
                if (f.TypeName == "FtrFolder" && f.Partner != null) doomed.Add(f.Partner);
            foreach (var f in doomed)
            {
                FeatureList.Remove(f);
                var surf = f as SurfaceFeature;
                if (surf != null)
                {
                    SurfaceBodyFolder.Bodies.Remove(surf.Body);
                    foreach (var sub in FeatureList.OfType<BodyFolderFeature>()) sub.Bodies.Remove(surf.Body);
                    foreach (var d in surf.Face.Decals) Decals.Remove(d);
                    surf.Face.Decals.Clear();
                }
            }
            foreach (var cam in Selection.Objects.OfType<CameraImpl>()) Cameras.Remove(cam);
            Selection.Clear();
        }

        public IStream IGet3rdPartyStorage(string streamName, bool isStoring)
        {
            MemoryStorageStream s;
            if (isStoring)
            {
                s = new MemoryStorageStream();
                storages[streamName] = s;
                return s;
            }
            if (!storages.TryGetValue(streamName, out s)) return null;
            s.Rewind();
            return s;
        }

        /// <summary>
        /// Only reports whether a stream of that name was ever stored, and nothing is released. In
        /// SolidWorks this call releases the stream obtained from IGet3rdPartyStorage.
        /// </summary>
        public bool IRelease3rdPartyStorage(string streamName) { return storages.ContainsKey(streamName); }
        #endregion

        #region ModelDocExtension
        /// <summary>
        /// Unlike SolidWorks, this finds targets only by name: features of any type, folder
        /// features when the type is FTRFOLDER, and cameras when the type is CAMERAS. The
        /// coordinates never pick an entity and are kept only as the pick point when they are not
        /// all zero. The callout and selectOption arguments are ignored.
        /// </summary>
        public bool SelectByID2(string name, string type, double x, double y, double z, bool append, int mark, object callout, int selectOption)
        {
            object target = null;
            if (string.Equals(type, "CAMERAS", StringComparison.OrdinalIgnoreCase))
                target = Cameras.FirstOrDefault(c => c.Name == name);
            else
            {
                var f = FindFeature(name);
                if (f != null && string.Equals(type, "FTRFOLDER", StringComparison.OrdinalIgnoreCase) && f.TypeName != "FtrFolder") f = null;
                target = f;
            }
            if (target == null) return false;
            bool pick = x != 0 || y != 0 || z != 0;
            return Selection.Add(target, append, mark, pick ? new[] { x, y, z } : null);
        }

        public object CreateDecal() { return new DecalImpl(); }

        public bool AddDecal(Decal decal, out int decalId)
        {
            decalId = -1;
            var d = decal as DecalImpl;
            if (d == null || Decals.Contains(d)) return false;
            d.DecalID = nextDecalId++;
            Decals.Add(d);
            foreach (var face in d.Entities.OfType<FaceImpl>()) face.Decals.Add(d);
            decalId = d.DecalID;
            return true;
        }

        /// <summary>
        /// The configuration argument is ignored, so the lookup is by decal id alone.
        /// </summary>
        public Decal GetDecal(int decalId, string configuration) { return Decals.FirstOrDefault(d => d.DecalID == decalId); }
        public int GetDecalsCount() { return Decals.Count; }

        public object InsertCamera()
        {
            var cam = new CameraImpl("Camera" + (Cameras.Count + 1));
            Cameras.Add(cam);
            return cam;
        }

        /// <summary>
        /// Only counts calls in SceneGraphUpdateCount and always returns true, so nothing in the
        /// scene is updated.
        /// </summary>
        public bool UpdateRenderMaterialsInSceneGraph(bool updateAll) { SceneGraphUpdateCount++; return true; }
        #endregion

        #region SketchManager
        public Sketch ActiveSketch { get { return activeSketch; } }

        /// <summary>
        /// The updateEditRebuild argument is ignored here and in InsertSketch.
        /// </summary>
        public void Insert3DSketch(bool updateEditRebuild)
        {
            if (activeSketch != null) { activeSketch = null; return; }
            activeSketch = new SketchFeature(this, NextName("3DSketch"), true, null);
            FeatureList.Add(activeSketch);
        }

        public void InsertSketch(bool updateEditRebuild)
        {
            if (activeSketch != null) { activeSketch = null; return; }
            var plane = Selection.Objects.OfType<PlaneFeature>().FirstOrDefault();
            if (plane == null) return;
            activeSketch = new SketchFeature(this, NextName("Sketch"), false, plane);
            FeatureList.Add(activeSketch);
            Selection.Clear();
        }

        public bool SketchUseEdge2(bool chain)
        {
            if (activeSketch == null) return false;
            bool any = false;
            foreach (var sp in Selection.Objects.OfType<SketchPointImpl>().Where(p => p.Sketch != activeSketch).ToList())
            {
                CreatePoint2(sp.X, sp.Y, sp.Z);
                any = true;
            }
            return any;
        }

        public object CreateParallelogram(double x1, double y1, double z1, double x2, double y2, double z2, double x3, double y3, double z3)
        {
            if (activeSketch == null) return null;
            var p1 = (SketchPointImpl)CreatePoint2(x1, y1, z1);
            var p2 = (SketchPointImpl)CreatePoint2(x2, y2, z2);
            var p3 = (SketchPointImpl)CreatePoint2(x3, y3, z3);
            var p4 = (SketchPointImpl)CreatePoint2(x1 + x3 - x2, y1 + y3 - y2, z1 + z3 - z2);
            var lines = new[] { new SketchLine(p1, p2), new SketchLine(p2, p3), new SketchLine(p3, p4), new SketchLine(p4, p1) };
            activeSketch.Lines.AddRange(lines);
            return lines.Cast<object>().ToArray();
        }
        #endregion

        #region FeatureManager
        public object InsertFeatureTreeFolder2(int type)
        {
            var selected = new HashSet<FeatureNode>(Selection.Objects.OfType<FeatureNode>());
            var folder = new FeatureNode(this, NextName("Folder"), "FtrFolder");
            var end = new FeatureNode(this, "", "FtrFolder") { IsEndTag = true };
            folder.Partner = end;
            end.Partner = folder;
            folder.Name = folder.Name;

            if (type == (int)swFeatureTreeFolderType_e.swFeatureTreeFolder_Containing)
            {
                if (selected.Count == 0) return null;
                var moved = new List<FeatureNode>();
                int insertAt = -1;
                for (int i = 0; i < FeatureList.Count; i++)
                {
                    var f = FeatureList[i];
                    if (!selected.Contains(f) || f.IsEndTag) continue;
                    if (insertAt < 0) insertAt = i;
                    moved.Add(f);
                    if (f.TypeName == "FtrFolder" && f.Partner != null)
                    {
                        int j = FeatureList.IndexOf(f.Partner);
                        for (int k = i + 1; k <= j; k++) moved.Add(FeatureList[k]);
                        i = j;
                    }
                }
                foreach (var f in moved) FeatureList.Remove(f);
                insertAt = Math.Min(insertAt, FeatureList.Count);
                FeatureList.Insert(insertAt, folder);
                FeatureList.InsertRange(insertAt + 1, moved);
                FeatureList.Insert(insertAt + 1 + moved.Count, end);
            }
            else
            {
                int at = selected.Count > 0 ? selected.Min(f => FeatureList.IndexOf(f)) : FeatureList.Count;
                if (at < 0) at = FeatureList.Count;
                FeatureList.Insert(at, end);
                FeatureList.Insert(at, folder);
            }
            Selection.Clear();
            return folder;
        }

        public Feature InsertSubWeldFolder()
        {
            var bodies = Selection.Objects.OfType<BodyImpl>().ToList();
            if (bodies.Count == 0) return null;
            var sub = new BodyFolderFeature(this, NextName("Sub-Folder"), "SubWeldFolder");
            sub.Bodies.AddRange(bodies);
            int at = FeatureList.IndexOf(SurfaceBodyFolder) + 1;
            FeatureList.Insert(at, sub);
            Selection.Clear();
            return sub;
        }
        #endregion
    }

    /// <summary>The document's selection list: objects with their marks and pick points (1-based indices).</summary>
    public class SelectionList : SelectionMgr
    {
        public class Entry
        {
            public object Object;
            public int Mark;
            public double[] PickPoint;
        }

        private readonly List<Entry> entries = new List<Entry>();
        public SelectionList(PartDocument doc) { Document = doc; }
        public PartDocument Document { get; private set; }
        public IReadOnlyList<Entry> Entries { get { return entries; } }
        public IEnumerable<object> Objects { get { return entries.Select(e => e.Object).ToList(); } }
        public int Count { get { return entries.Count; } }
        public object Get(int index) { return index >= 1 && index <= entries.Count ? entries[index - 1].Object : null; }

        public bool Add(object obj, bool append, int mark, double[] pickPoint)
        {
            if (obj == null) return false;
            if (!append) entries.Clear();
            var existing = entries.FirstOrDefault(e => ReferenceEquals(e.Object, obj));
            if (existing != null) { existing.Mark = mark; if (pickPoint != null) existing.PickPoint = pickPoint; return true; }
            entries.Add(new Entry { Object = obj, Mark = mark, PickPoint = pickPoint });
            return true;
        }

        public bool Remove(object obj) { return entries.RemoveAll(e => ReferenceEquals(e.Object, obj)) > 0; }
        public void Clear() { entries.Clear(); }

        private List<Entry> Filter(int mark) { return mark == -1 ? entries : entries.Where(e => e.Mark == mark).ToList(); }
        private Entry At(int index, int mark) { var l = Filter(mark); return index >= 1 && index <= l.Count ? l[index - 1] : null; }

        public int GetSelectedObjectCount2(int mark) { return Filter(mark).Count; }
        public object GetSelectedObject6(int index, int mark) { var e = At(index, mark); return e == null ? null : e.Object; }
        public double[] GetSelectionPoint2(int index, int mark) { var e = At(index, mark); return e == null || e.PickPoint == null ? null : (double[])e.PickPoint.Clone(); }
        public int GetSelectedObjectMark(int index) { var e = At(index, -1); return e == null ? 0 : e.Mark; }
        public SelectData CreateSelectData() { return new SelectDataImpl(); }

        public int GetSelectedObjectType3(int index, int mark)
        {
            var e = At(index, mark);
            if (e == null) return (int)swSelectType_e.swSelNOTHING;
            object o = e.Object;
            if (o is FaceImpl) return (int)swSelectType_e.swSelFACES;
            if (o is SketchPointImpl) return (int)swSelectType_e.swSelSKETCHPOINTS;
            if (o is BodyImpl) return (int)swSelectType_e.swSelSURFACEBODIES;
            if (o is CameraImpl) return (int)swSelectType_e.swSelCAMERAS;
            if (o is PlaneFeature) return (int)swSelectType_e.swSelDATUMPLANES;
            if (o is SketchFeature) return (int)swSelectType_e.swSelSKETCHES;
            if (o is SurfaceFeature) return (int)swSelectType_e.swSelREFSURFACES;
            if (o is BodyFolderFeature) return (int)swSelectType_e.swSelBODYFOLDER;
            var f = o as FeatureNode;
            if (f != null) return f.TypeName == "FtrFolder" ? (int)swSelectType_e.swSelFTRFOLDER : (int)swSelectType_e.swSelBODYFEATURES;
            return (int)swSelectType_e.swSelUNSUPPORTED;
        }
    }

    /// <summary>An in-memory COM IStream used for third-party storage.</summary>
    public class MemoryStorageStream : IStream
    {
        private readonly System.IO.MemoryStream ms = new System.IO.MemoryStream();
        public byte[] ToArray() { return ms.ToArray(); }
        internal void Rewind() { ms.Position = 0; }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int n = ms.Read(pv, 0, Math.Min(cb, pv.Length));
            if (pcbRead != IntPtr.Zero) System.Runtime.InteropServices.Marshal.WriteInt32(pcbRead, n);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            int n = Math.Min(cb, pv.Length);
            ms.Write(pv, 0, n);
            if (pcbWritten != IntPtr.Zero) System.Runtime.InteropServices.Marshal.WriteInt32(pcbWritten, n);
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long p = ms.Seek(dlibMove, (System.IO.SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero) System.Runtime.InteropServices.Marshal.WriteInt64(plibNewPosition, p);
        }

        public void SetSize(long libNewSize) { ms.SetLength(libNewSize); }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            var buf = new byte[cb];
            int n = ms.Read(buf, 0, (int)cb);
            pstm.Write(buf, n, IntPtr.Zero);
            if (pcbRead != IntPtr.Zero) System.Runtime.InteropServices.Marshal.WriteInt64(pcbRead, n);
            if (pcbWritten != IntPtr.Zero) System.Runtime.InteropServices.Marshal.WriteInt64(pcbWritten, n);
        }

        public void Commit(int grfCommitFlags) { }
        public void Revert() { }
        public void LockRegion(long libOffset, long cb, int dwLockType) { }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            // Only the size and type fields are filled. Every other STATSTG field keeps its
            // default value.
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { cbSize = ms.Length, type = 2 };
        }
        /// <summary>
        /// Returns this same object, so the clone shares its seek position with the original. The
        /// IStream contract gives a clone its own seek pointer.
        /// </summary>
        public void Clone(out IStream ppstm) { ppstm = this; }
    }
}
