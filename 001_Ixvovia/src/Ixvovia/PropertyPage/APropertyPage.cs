using System;

using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorks.Interop.swpublished;

namespace Ixvovia.PropertyPage
{
    /// <summary>
    /// Base for host property pages; subclasses supply the controls and their refresh logic.
    /// </summary>
    public abstract class APropertyPage
    {
        protected Dorlario.UI.UserInterface ui;
        protected IPropertyManagerPage2 swPropertyPage;
        protected IPropertyManagerPage2Handler9 handler;

        protected APropertyPage(Dorlario.UI.UserInterface ui)
        {
            this.ui = ui;
        }

        public abstract void AddControls();

        public abstract void UpdateControls();

		#region Public Methods

        // Create
        public Boolean Create(string label)
        {
            // The host writes its error code into options.
            int options = -1;
            int handleMask = 0;
            // The page is created with whatever handler the subclass has assigned by now; a null
            // handler means no events are received.
            this.swPropertyPage = (IPropertyManagerPage2)this.ui.SwApp.CreatePropertyManagerPage(label, handleMask, this.handler, ref options);
            if (this.swPropertyPage != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pass -1 for any of width, top or left to keep that value unchanged.
        /// </summary>
        public void SetControlPosition(IPropertyManagerPageControl pageControl, short width, short top, short left)
        {
            if(width != -1 )
            { pageControl.Width = width; }

            if (top != -1)
            { pageControl.Top = top; }

            if (left != -1)
            { pageControl.Left = left; }
        }

        // show
        public void Show()
        {
            // Show fails with a null reference if Create was not called or returned false.
            this.swPropertyPage.Show2(0);
        }
	
		#endregion

        #region Private Methods

        /// <summary>
        /// Adds a control directly to the page rather than to a group box.
        /// </summary>
        protected IPropertyManagerPageControl AddControl(int Id, string label, string tip, swPropertyManagerPageControlType_e type, swPropertyManagerPageControlLeftAlign_e alignment, swAddControlOptions_e options)
        {
            IPropertyManagerPageControl ctrl = (IPropertyManagerPageControl)this.swPropertyPage.AddControl(Id, (short)type, label, (short)alignment, (short)options, tip);
            return ctrl;
        }

        protected IPropertyManagerPageGroup AddGroupBox(Int32 Id, String label)
        {
            IPropertyManagerPageGroup group = this.swPropertyPage.AddGroupBox(Id, label, (int)swAddGroupBoxOptions_e.swGroupBoxOptions_Visible | (int)swAddGroupBoxOptions_e.swGroupBoxOptions_Expanded);
            return group;
        }

        #endregion

        #region Public Properties
        public IPropertyManagerPage2 SwPropertyPage
        {
            get { return swPropertyPage; }
            set { swPropertyPage = value; }
        }
        #endregion // Public Properties
    }//class
}//namespace
