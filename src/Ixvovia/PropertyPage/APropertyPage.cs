using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorks.Interop.swpublished;
using Dorlario.UI;

namespace Ixvovia.PropertyPage
{
    /// <summary>
    /// Abstract class representing the a Property Manager page
    /// </summary>
    public abstract class APropertyPage
    {
        /// <summary>
        /// The UI containing the property manager page
        /// </summary>
        protected UserInterface ui;

        /// <summary>
        /// The property manager page
        /// </summary>
        protected IPropertyManagerPage2 swPropertyPage;

        /// <summary>
        /// The Property page handler
        /// </summary>
        protected IPropertyManagerPage2Handler9 handler;

        /// <summary>
        /// Method that has to be implemented to add controls to the property page
        /// </summary>
        public abstract void AddControls();

        /// <summary>
        /// Method that has to be implemented to handle control's events
        /// </summary>
        public abstract void UpdateControls();

        /// <summary>
        /// Constructor instantiating an APropertyPage
        /// </summary>
        /// <param name="ui">The UI of the addin</param>
        protected APropertyPage(UserInterface ui)
        {
            // The UI must expose SwApp, which Create uses to build the page.
            this.ui = ui;
        }

        /// <summary>
        /// Method that creates a Property Manager page
        /// </summary>
        /// <param name="label">The title of the page</param>
        /// <returns>True if the page was successfully created; False otherwise</returns>
        public bool Create(string label)
        {
            int errors = -1;
            int options = 0;

            // The handler field must be assigned by the subclass before this call, because the
            // page binds to whatever handler is passed here; options 0 requests no special page
            // options.
            swPropertyPage = (IPropertyManagerPage2)ui.SwApp.CreatePropertyManagerPage(label, options, handler, ref errors);

            // Null from the API means the page was not built; this is the only failure signal,
            // since the errors out-value is never inspected.
            return (this.swPropertyPage != null ) ? true : false;
        }

        /// <summary>
        /// Method used to set the size and the position of a control
        /// </summary>
        /// <param name="pageControl">The control we want to position</param>
        /// <param name="width">Its width</param>
        /// <param name="top">Its distance to the top of the panel</param>
        /// <param name="left">Its distance to the left of the panel</param>
        public void SetControlPosition(IPropertyManagerPageControl pageControl, short width, short top, short left)
        {
            // Passing -1 for any argument leaves that property of the control unchanged, so
            // callers can move a control without resizing it, and the reverse.
            if (width != -1)
            {
                pageControl.Width = width;
            }
            if (top != -1)
            {
                pageControl.Top = top;
            }
            if (left != -1)
            {
                pageControl.Left = left;
            }
        }

        /// <summary>
        /// Method used to make the page panel visible
        /// </summary>
        public void Show()
        {
            // Requires Create to have succeeded first; swPropertyPage is null otherwise.
            swPropertyPage.Show2(0);
        }

        /// <summary>
        /// Method used to add a control to the page
        /// </summary>
        /// <param name="Id">The Id of the control</param>
        /// <param name="label">The label we want to affect to it</param>
        /// <param name="tip">The hint message we want to affect to it</param>
        /// <param name="type">The control type</param>
        /// <param name="alignment">The control alignment</param>
        /// <param name="options">The control's options</param>
        /// <returns>The new control</returns>
        protected IPropertyManagerPageControl AddControl(
            int Id, string label, string tip,
            swPropertyManagerPageControlType_e type, swPropertyManagerPageControlLeftAlign_e alignment,
            swAddControlOptions_e options)
        {
            // The SolidWorks call takes shorts, so the enum values are narrowed here; the result
            // is cast to the generic control interface and callers cast on to the specific control
            // type.
            return (IPropertyManagerPageControl)swPropertyPage.AddControl(
                Id, (short)type, label, (short)alignment, (short)options, tip);
        }

        /// <summary>
        /// Method used to add a groupbox
        /// </summary>
        /// <param name="Id">The Id of the control</param>
        /// <param name="label">The label we want to affect to it</param>
        /// <returns>The new groupbox</returns>
        protected IPropertyManagerPageGroup AddGroupBox(int Id, string label)
        {
            // Every group box is created visible and already expanded; there is no parameter to
            // override this.
            return (IPropertyManagerPageGroup)swPropertyPage.AddGroupBox(Id, label,
                (int)(swAddGroupBoxOptions_e.swGroupBoxOptions_Visible | swAddGroupBoxOptions_e.swGroupBoxOptions_Expanded));
        }

        /// <summary>
        /// Get the Property Manager Page
        /// </summary>
        public IPropertyManagerPage2 SwPropertyPage
        {
            get { return swPropertyPage; }
            set { swPropertyPage = value; }
        }
    }
}
