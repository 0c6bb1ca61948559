// Stand-in for the Revit API's enumerations (Autodesk.Revit.DB, RevitAPI.dll; not served here): the values the Revit add-in names.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Only a few of Revit's built-in categories are defined here, and any other category value has
    /// no name in this stub.
    /// </summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_TitleBlocks = -2000280,
        OST_IOSInitGroups = -2000095,
        OST_GenericModel = -2000151,
        OST_Walls = -2000011,
    }

    /// <summary>
    /// Likewise, only a few of Revit's built-in parameters exist here.
    /// </summary>
    public enum BuiltInParameter
    {
        INVALID = -1,
        IFC_GUID = -1019000,
        SHEET_HEIGHT = -1005001,
        SHEET_WIDTH = -1005002,
        SHEET_NUMBER = -1007401,
        VIEW_DESCRIPTION = -1005112,
        VIEW_PHASE = -1012101,
        VIEWER_BOUND_FAR_CLIPPING = -1006964,
        VIEWER_BOUND_OFFSET_FAR = -1006966,
    }

    public enum CategoryType
    {
        Invalid,
        Model,
        Annotation,
        Internal,
        AnalyticalModel,
    }

    public enum DisplayStyle
    {
        Undefined,
        Wireframe,
        HLR,
        Shading,
        ShadingWithEdges,
        Rendering,
        Realistic,
    }

    public enum ViewDiscipline
    {
        Architectural = 1,
        Structural = 2,
        Mechanical = 4,
        Electrical = 8,
        Plumbing = 16,
        Coordination = 4095,
    }

    public enum ViewFamily
    {
        Invalid,
        ThreeDimensional,
        Walkthrough,
        ImageView,
        Schedule,
        CostReport,
        LoadsReport,
        PressureLossReport,
        PanelSchedule,
        GraphicalColumnSchedule,
        StructuralPlan,
        AreaPlan,
        Elevation,
        Section,
        Detail,
        CeilingPlan,
        FloorPlan,
        Drafting,
        Legend,
        Sheet,
    }

    public enum ViewType
    {
        Undefined = 0,
        FloorPlan = 1,
        EngineeringPlan = 115,
        AreaPlan = 116,
        CeilingPlan = 2,
        Elevation = 3,
        Section = 117,
        Detail = 118,
        ThreeD = 4,
        Schedule = 5,
        DraftingView = 10,
        DrawingSheet = 6,
        Legend = 11,
        Report = 8,
        ProjectBrowser = 7,
        SystemBrowser = 12,
        CostReport = 119,
        LoadsReport = 120,
        PresureLossReport = 121,
        ColumnSchedule = 122,
        PanelSchedule = 123,
        Walkthrough = 124,
        Rendering = 125,
        Internal = 214,
    }

    public enum TemporaryViewMode
    {
        RevealHiddenElements = 1,
        TemporaryHideIsolate = 2,
        WorksharingDisplay = 3,
        RevealConstraints = 4,
    }

    public enum PlanViewPlane
    {
        TopClipPlane,
        CutPlane,
        BottomClipPlane,
        UnderlayBottom,
        ViewDepthPlane,
    }

    public enum ViewportRotation
    {
        None,
        Clockwise,
        Counterclockwise,
    }

    public enum PageOrientationType
    {
        Portrait,
        Landscape,
    }

    public enum PaperPlacementType
    {
        Center,
        LowerLeft,
        Margins,
    }

    public enum ZoomType
    {
        FitToPage,
        Zoom,
    }

    public enum HiddenLineViewsType
    {
        VectorProcessing,
        RasterProcessing,
    }

    public enum ExportRange
    {
        VisibleRegionOfCurrentView,
        CurrentView,
        SetOfViews,
    }

    public enum ImageFileType
    {
        BMP,
        JPEGLossless,
        JPEGMedium,
        JPEGSmallest,
        PNG,
        TARGA,
        TIFF,
    }

    public enum ImageResolution
    {
        DPI_72,
        DPI_150,
        DPI_300,
        DPI_600,
    }

    public enum IFCVersion
    {
        Default = 0,
        IFC2x2 = 19,
        IFC2x3 = 20,
        IFCBCA = 21,
        IFCCOBIE = 22,
        IFC2x3CV2 = 23,
        IFC4 = 24,
        IFC2x3GSA = 25,
        IFC2x3FM = 26,
        IFC2x3BFM = 27,
        IFC4RV = 28,
        IFC4DTV = 29,
        IFC4x3 = 30,
    }

    public class ImageExportOptions
    {
        public string FilePath { get; set; }

        public ExportRange ExportRange { get; set; }

        public int PixelSize { get; set; }

        public ImageResolution ImageResolution { get; set; }

        public ImageFileType HLRandWFViewsFileType { get; set; }

        public ImageFileType ShadowViewsFileType { get; set; }
    }
}
