// Stand-in for the CAD host's API: swconst enums used by the add-in beyond the given swSelectType_e.
namespace SolidWorks.Interop.swconst
{
    public enum swMessageBoxBtn_e { swMbAbortRetryIgnore = 1, swMbOk = 2, swMbOkCancel = 3, swMbRetryCancel = 4, swMbYesNo = 5, swMbYesNoCancel = 6 }
    public enum swMessageBoxIcon_e { swMbWarning = 1, swMbInformation = 2, swMbQuestion = 3, swMbStop = 4 }
    public enum swMessageBoxResult_e { swMbHitAbort = 1, swMbHitIgnore = 2, swMbHitNo = 3, swMbHitOk = 4, swMbHitRetry = 5, swMbHitYes = 6, swMbHitCancel = 7 }
    public enum swAddGroupBoxOptions_e { swGroupBoxOptions_Checkbox = 1, swGroupBoxOptions_Checked = 2, swGroupBoxOptions_Visible = 4, swGroupBoxOptions_Expanded = 8 }
    public enum swAddControlOptions_e { swControlOptions_Visible = 1, swControlOptions_Enabled = 2, swControlOptions_SmallGapAbove = 4 }
    public enum swPropertyManagerPageControlType_e
    {
        swControlType_Label = 1, swControlType_Checkbox = 2, swControlType_Button = 3, swControlType_Option = 4,
        swControlType_Textbox = 5, swControlType_Listbox = 6, swControlType_Combobox = 7, swControlType_Numberbox = 8,
        swControlType_Selectionbox = 9, swControlType_ActiveX = 10, swControlType_BitmapButton = 11,
        swControlType_CheckableBitmapButton = 12, swControlType_Slider = 13, swControlType_Bitmap = 14
    }
    public enum swPropertyManagerPageControlLeftAlign_e { swControlAlign_LeftEdge = 1, swControlAlign_Indent = 2, swControlAlign_DoubleIndent = 3 }
    public enum swNumberboxUnitType_e { swNumberBox_UnitlessInteger = 0, swNumberBox_UnitlessDouble = 1, swNumberBox_Length = 2, swNumberBox_Angle = 3 }
    public enum swCommandItemType_e { swMenuItem = 1, swToolbarItem = 2 }
    public enum swDocTemplateTypes_e { swDocTemplateTypeNONE = 0, swDocTemplateTypePART = 1, swDocTemplateTypeASSEMBLY = 2, swDocTemplateTypeDRAWING = 4 }
    /// <summary>
    /// The real enum has further document types after swDocDRAWING, but this stub defines only
    /// these four.
    /// </summary>
    public enum swDocumentTypes_e { swDocNONE = 0, swDocPART = 1, swDocASSEMBLY = 2, swDocDRAWING = 3 }
    public enum swCommandTabButtonTextDisplayStyle_e { swCommandTabButton_NoText = 0, swCommandTabButton_TextHorizontal = 1, swCommandTabButton_TextBelow = 2 }
    public enum swUIStates_e { swIsHiddenInFeatureMgr = 1 }
    public enum swCameraType_e { swCameraType_Floating = 0, swCameraType_DirectionLock = 1, swCameraType_Aimed = 2 }
    public enum swSelectOption_e { swSelectOptionDefault = 0, swSelectOptionExtensive = 1 }
    public enum swFeatureTreeFolderType_e { swFeatureTreeFolder_EmptyBefore = 1, swFeatureTreeFolder_Containing = 2 }
    public enum swDestroyNotifyType_e { swDestroyNotifyDestroy = 0, swDestroyNotifyHidden = 1 }
    public enum swStandardViews_e
    {
        swFrontView = 1, swBackView = 2, swLeftView = 3, swRightView = 4, swTopView = 5, swBottomView = 6,
        swIsometricView = 7, swTrimetricView = 8, swDimetricView = 9
    }
}

namespace SolidWorks.Interop.swcommands
{
    /// <summary>Placeholder: the add-in only imports this namespace.</summary>
    public enum swCommands_e { swCommands_None = 0 }
}
