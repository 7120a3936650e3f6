namespace Ixvovia.Control
{
    /// <summary>
    /// This enum represent the different controls present in the toolbar.
    /// </summary>
    public enum eControls
    {
        /// <summary>
        /// Toolbar and menu command groups and their buttons.
        /// </summary>
        Toolbar_CmdGrp,
        Menu_CmdGrp,
        AddImg_Btn,
        RmvGrp_Btn,
        ImgProp_Btn,
        Decal_Btn,
        InvertClr_Btn,
        Abt_Btn,
        Settings_Btn,
        InsCam_Btn,
        Test_Btn
    };
}
