// Stand-in for the CAD host's API: the sldworks interfaces and event delegates the add-in uses.
using System.Runtime.InteropServices.ComTypes;

namespace SolidWorks.Interop.sldworks
{
    public delegate int DSldWorksEvents_ActiveModelDocChangeNotifyEventHandler();
    public delegate int DSldWorksEvents_DocumentLoadNotify2EventHandler(string docTitle, string docPath);
    public delegate int DSldWorksEvents_FileNewNotify2EventHandler(object newDoc, int docType, string templateName);
    public delegate int DPartDocEvents_NewSelectionNotifyEventHandler();
    public delegate int DPartDocEvents_DestroyNotifyEventHandler();
    public delegate int DPartDocEvents_LoadFromStorageNotifyEventHandler();
    public delegate int DPartDocEvents_SaveToStorageNotifyEventHandler();
    public delegate int DModelViewEvents_DestroyNotify2EventHandler(int destroyType);
    public delegate int DModelViewEvents_RepaintNotifyEventHandler(int repaintType);

    public interface ISldWorks
    {
        object ActiveDoc { get; }
        int SendMsgToUser2(string message, int icon, int buttons);
        bool GetUserProgressBar(out UserProgressBar progressBar);
        void GetBuildNumbers2(out string revisionNumber, out string buildNumber, out string customBuildNumber);
        ICommandManager GetCommandManager(int cookie);
        object CreatePropertyManagerPage(string title, int options, object handler, ref int errors);
        bool SetAddinCallbackInfo2(int moduleHandle, object callbacks, int cookie);
        object GetFirstDocument();
    }

    public interface ModelDoc2
    {
        int GetType();
        string GetTitle();
        string GetPathName();
        object GetNext();
        object GetFirstModelView();
        ModelDocExtension Extension { get; }
        SketchManager SketchManager { get; }
        SelectionMgr SelectionManager { get; }
        FeatureManager FeatureManager { get; }
        bool ShowNamedView2(string viewName, int viewId);
        SketchPoint CreatePoint2(double x, double y, double z);
        RefPlane CreatePlaneThru3Points3(bool useSketchPoints);
        bool ClearSelection2(bool all);
        object GetActiveSketch2();
        bool InsertPlanarRefSurface();
        void BlankRefGeom();
        void BlankSketch();
        object FirstFeature();
        void SetUserPreferenceToggle(int preference, bool value);
        void GraphicsRedraw2();
        void EditDelete();
        bool EditRebuild3();
        void ViewZoomtofit2();
        IStream IGet3rdPartyStorage(string streamName, bool isStoring);
        bool IRelease3rdPartyStorage(string streamName);
    }

    public interface PartDoc
    {
        event DPartDocEvents_NewSelectionNotifyEventHandler NewSelectionNotify;
        event DPartDocEvents_DestroyNotifyEventHandler DestroyNotify;
        event DPartDocEvents_LoadFromStorageNotifyEventHandler LoadFromStorageNotify;
        event DPartDocEvents_SaveToStorageNotifyEventHandler SaveToStorageNotify;
    }

    public interface IModelView { object GetNext(); }

    public interface ModelView : IModelView
    {
        event DModelViewEvents_DestroyNotify2EventHandler DestroyNotify2;
        event DModelViewEvents_RepaintNotifyEventHandler RepaintNotify;
    }

    public interface ModelDocExtension
    {
        bool SelectByID2(string name, string type, double x, double y, double z, bool append, int mark, object callout, int selectOption);
        object CreateDecal();
        bool AddDecal(Decal decal, out int decalId);
        Decal GetDecal(int decalId, string configuration);
        int GetDecalsCount();
        object InsertCamera();
        bool UpdateRenderMaterialsInSceneGraph(bool updateAll);
    }

    public interface SketchManager
    {
        void Insert3DSketch(bool updateEditRebuild);
        void InsertSketch(bool updateEditRebuild);
        Sketch ActiveSketch { get; }
        bool SketchUseEdge2(bool chain);
        object CreateParallelogram(double x1, double y1, double z1, double x2, double y2, double z2, double x3, double y3, double z3);
    }

    public interface ISelectionMgr
    {
        int GetSelectedObjectCount2(int mark);
        object GetSelectedObject6(int index, int mark);
        int GetSelectedObjectType3(int index, int mark);
        double[] GetSelectionPoint2(int index, int mark);
        int GetSelectedObjectMark(int index);
        SelectData CreateSelectData();
    }

    public interface SelectionMgr : ISelectionMgr { }

    public interface SelectData { int Mark { get; set; } }

    public interface Feature
    {
        string Name { get; set; }
        string GetTypeName2();
        object GetNextFeature();
        bool Select2(bool append, int mark);
        bool DeSelect();
        void SetUIState(int stateType, bool flag);
        bool GetUIState(int stateType);
        object GetFaces();
        object GetBody();
        object GetSpecificFeature2();
    }

    public interface Sketch
    {
        object GetSketchPoints2();
        int GetSketchPointsCount2();
        object GetSketchSegments();
    }

    public interface SketchSegment { }

    public interface SketchPoint
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        bool Select4(bool append, SelectData data);
        bool Select2(bool append, int mark);
    }

    public interface RefPlane { }

    public interface IFeatureManager
    {
        object InsertFeatureTreeFolder2(int type);
        Feature InsertSubWeldFolder();
    }

    public interface FeatureManager : IFeatureManager { }

    public interface BodyFolder
    {
        int GetBodyCount();
        object[] GetBodies();
    }

    public interface Body2
    {
        object MaterialPropertyValues2 { get; set; }
        bool Select2(bool append, SelectData data);
        string Name { get; }
    }

    public interface Face2
    {
        object GetBody();
        int GetDecalsCount();
        object[] GetAllDecalProperties();
    }

    public interface FaceDecalProperties { int TextureFilenameID { get; } }

    public interface Component2 { bool DeSelect(); }

    public interface Decal
    {
        int MaskType { get; set; }
        int DecalID { get; }
    }

    public interface RenderMaterial
    {
        bool AddEntity(object entity);
        bool SetCenterPoint2(double x, double y, double z);
        bool GetCenterPoint2(out double x, out double y, out double z);
        string FileName { get; set; }
        string TextureFilename { get; set; }
        int MappingType { get; set; }
        bool FixedAspectRatio { get; set; }
        bool AccurateReflections { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double XPosition { get; set; }
        double YPosition { get; set; }
        double Brightness { get; set; }
        double Ambient { get; set; }
        double Emission { get; set; }
        double Diffuse { get; set; }
        double Transparency { get; set; }
    }

    public interface Camera
    {
        int Type { get; set; }
        bool TargetPointBySelection { get; set; }
        int PositionType { get; set; }
    }

    public interface UserProgressBar
    {
        bool Start(int lowerBound, int upperBound, string title);
        bool UpdateProgress(int position);
        bool UpdateTitle(string title);
        bool End();
    }

    public interface ICommandManager
    {
        bool GetGroupDataFromRegistry(int userId, out object idList);
        CommandGroup CreateCommandGroup2(int userId, string title, string toolTip, string hint, int position, bool ignorePreviousVersion, ref int errors);
        CommandTab GetCommandTab(int documentType, string name);
        bool RemoveCommandTab(CommandTab tab);
        CommandTab AddCommandTab(int documentType, string name);
        bool RemoveCommandGroup(int userId);
    }

    public interface ICommandGroup
    {
        string LargeIconList { get; set; }
        string SmallIconList { get; set; }
        string SmallMainIcon { get; set; }
        string LargeMainIcon { get; set; }
        int ShowInDocumentType { get; set; }
        bool HasToolbar { get; set; }
        bool HasMenu { get; set; }
        int AddCommandItem2(string name, int position, string hintString, string toolTip, int imageListIndex, string callbackFunction, string enableMethod, int userId, int menuTBOption);
        bool Activate();
        int get_CommandID(int index);
    }

    public interface CommandGroup : ICommandGroup { }

    public interface CommandTab
    {
        string Name { get; }
        CommandTabBox AddCommandTabBox();
        bool AddSeparator(CommandTabBox box, int commandId);
    }

    public interface CommandTabBox
    {
        bool AddCommands(object commandIds, object textTypes);
    }

    public interface IPropertyManagerPage2
    {
        int Show2(int options);
        object AddControl(int id, short controlType, string caption, short leftAlign, int options, string tip);
        object AddGroupBox(int id, string caption, int options);
    }

    public interface IPropertyManagerPageControl
    {
        int Id { get; }
        short Width { get; set; }
        short Top { get; set; }
        short Left { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        string Tip { get; set; }
    }

    public interface IPropertyManagerPageGroup
    {
        string Caption { get; set; }
        bool Expanded { get; set; }
        bool Visible { get; set; }
        object AddControl(int id, short controlType, string caption, short leftAlign, int options, string tip);
    }

    public interface IPropertyManagerPageSlider
    {
        int Position { get; set; }
        void SetRange(int min, int max);
    }

    public interface IPropertyManagerPageNumberbox
    {
        double Value { get; set; }
        void SetRange(int units, double minimum, double maximum, double increment, bool inclusive);
    }

    public interface IPropertyManagerPageCheckbox { bool Checked { get; set; } }

    public interface IPropertyManagerPageCombobox
    {
        short AddItems(object texts);
        short CurrentSelection { get; set; }
        string this[short index] { get; }
        void Clear();
    }

    public interface IPropertyManagerPageTextbox
    {
        string Text { get; set; }
        short Height { get; set; }
    }

    public interface PropertyManagerPageButton { string Caption { get; set; } }
}
