using System;

using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace Ixvovia.PropertyPage
{
    /// <summary>
    /// Base for group boxes placed on a property page; Create must succeed before AddControl is
    /// called.
    /// </summary>
    public abstract class APropertyPageGroupBox
    {
        protected APropertyPage propertyPage;
        protected IPropertyManagerPageGroup group;
        protected String title;
        protected String label;

        protected APropertyPageGroupBox(APropertyPage propertyPage, String title, String label)
        {
            this.propertyPage = propertyPage;
            this.title = title;
            this.label = label;
        }

        public Boolean Create(Int32 Id)
        {
            // The group is created visible and expanded; Create returns false when the host gives
            // back no group.
            this.group = (IPropertyManagerPageGroup)this.propertyPage.SwPropertyPage.AddGroupBox(Id, this.title, (int)swAddGroupBoxOptions_e.swGroupBoxOptions_Visible | (int)swAddGroupBoxOptions_e.swGroupBoxOptions_Expanded);
            if (this.group != null)
            {
                return true;
            }

            return false;
        }

        public IPropertyManagerPageControl AddControl(Int32 Id, String label, String tip, swPropertyManagerPageControlType_e type, swPropertyManagerPageControlLeftAlign_e alignment, swAddControlOptions_e options)
        {
            // The enum values are narrowed to short because the host API takes short arguments.
            IPropertyManagerPageControl ctrl = (IPropertyManagerPageControl)group.AddControl(Id, (short)type, label, (short)alignment, (short)options, tip);
            return ctrl;
        }
    }//class
}//namespace
