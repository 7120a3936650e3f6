/*
 * Gives each callback of the host's property-manager-page handler interface a virtual default, so
 * a page's handler derives from this class and overrides only the events it reacts to. The
 * defaults keep no state and call nothing: void callbacks return at once, callbacks that return
 * bool give false, those that return int give 0, and ref parameters are left as passed in. The
 * class is abstract, so each page needs its own subclass.
 */
using SolidWorks.Interop.swpublished;

namespace Ixvovia.PropertyPage
{
    /// <summary>
    /// Base of the property pages' handlers: every host callback does nothing until a page's
    /// handler overrides it.
    /// </summary>
    public abstract class APropertyPageHandler : IPropertyManagerPage2Handler9
    {
        public virtual void AfterActivation() { }
        public virtual void OnClose(int Reason) { }
        public virtual void AfterClose() { }
        public virtual bool OnHelp() { return false; }
        public virtual bool OnPreviousPage() { return false; }
        public virtual bool OnNextPage() { return false; }
        public virtual bool OnPreview() { return false; }
        public virtual void OnWhatsNew() { }
        public virtual void OnUndo() { }
        public virtual void OnRedo() { }
        /// <summary>
        /// Each Id is the one the page gave the group or control when creating it, as with
        /// APropertyPageGroupBox.Create and AddControl, so an override tells controls apart by it.
        /// </summary>
        public virtual bool OnTabClicked(int Id) { return false; }
        public virtual void OnGroupExpand(int Id, bool Expanded) { }
        public virtual void OnGroupCheck(int Id, bool Checked) { }
        public virtual void OnCheckboxCheck(int Id, bool Checked) { }
        public virtual void OnOptionCheck(int Id) { }
        public virtual void OnButtonPress(int Id) { }
        public virtual void OnTextboxChanged(int Id, string Text) { }
        public virtual void OnNumberboxChanged(int Id, double Value) { }
        public virtual void OnComboboxEditChanged(int Id, string Text) { }
        public virtual void OnComboboxSelectionChanged(int Id, int Item) { }
        public virtual void OnListboxSelectionChanged(int Id, int Item) { }
        public virtual void OnSelectionboxFocusChanged(int Id) { }
        public virtual void OnSelectionboxListChanged(int Id, int Count) { }
        public virtual void OnSelectionboxCalloutCreated(int Id) { }
        public virtual void OnSelectionboxCalloutDestroyed(int Id) { }
        /// <summary>
        /// The default leaves ItemText as the caller passed it and returns false.
        /// </summary>
        public virtual bool OnSubmitSelection(int Id, object Selection, int SelType, ref string ItemText) { return false; }
        /// <summary>
        /// Returns 0 unless a subclass overrides it, like OnWindowFromHandleControlCreated.
        /// </summary>
        public virtual int OnActiveXControlCreated(int Id, bool Status) { return 0; }
        public virtual void OnSliderPositionChanged(int Id, double Value) { }
        public virtual void OnSliderTrackingCompleted(int Id, double Value) { }
        public virtual bool OnKeystroke(int Wparam, int Message, int Lparam, int Id) { return false; }
        public virtual void OnPopupMenuItem(int Id) { }
        /// <summary>
        /// The default never assigns retval, so it keeps the value the caller passed.
        /// </summary>
        public virtual void OnPopupMenuItemUpdate(int Id, ref int retval) { }
        public virtual void OnGainedFocus(int Id) { }
        public virtual void OnLostFocus(int Id) { }
        public virtual int OnWindowFromHandleControlCreated(int Id, bool Status) { return 0; }
        public virtual void OnListboxRMBUp(int Id, int PosX, int PosY) { }
        public virtual void OnNumberBoxTrackingCompleted(int Id, double Value) { }
    }
}
