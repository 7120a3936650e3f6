/*
 * Base for group boxes on a SolidWorks property manager page. A subclass is constructed with its
 * page, title and label, Create adds the expanded, visible group box to the page, and AddControl
 * then places controls inside it.
 */
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace Ixvovia.PropertyPage
{
    public abstract class APropertyPageGroupBox
    {
        protected IPropertyManagerPageGroup group;
        protected APropertyPage propertyPage;
        protected string title;
        protected string label;

        protected APropertyPageGroupBox(APropertyPage propertyPage, string title, string label)
        {
            this.propertyPage = propertyPage;
            this.title = title;
            this.label = label;
        }

        /// <summary>
        /// Returns false when the page gives back no group. AddControl should only be called after
        /// this returns true, since it uses the stored group.
        /// </summary>
        public bool Create(int Id)
        {
            this.group = (IPropertyManagerPageGroup)propertyPage.SwPropertyPage.AddGroupBox(Id, this.title, 
                        (int)(
                        swAddGroupBoxOptions_e.swGroupBoxOptions_Expanded |
                        swAddGroupBoxOptions_e.swGroupBoxOptions_Visible
                        ));

            if (this.group != null)
            {
                return true;
            }
            return false;

        }

        public IPropertyManagerPageControl AddControl(int Id, string label, string tip, swPropertyManagerPageControlType_e type, 
                                                        swPropertyManagerPageControlLeftAlign_e alignment, swAddControlOptions_e options)
        {
            // The API takes type, alignment and options as shorts. The result is typed only as the
            // general control interface.
            return (IPropertyManagerPageControl)this.group.AddControl(Id, (short)type, label, (short)alignment, (short)options, tip);
        }
    }
}
