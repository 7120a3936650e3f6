using System;

using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace Ixvovia.Control
{
    /// <summary>
    /// Data holder describing one command: its IDs, texts, icon, callback names and options.
    /// </summary>
    public class ControlProperties
    {
        public ControlProperties( int Id , string title , string tooltip , string hint , int position, 
                                 int iconId , string callbackId, string enableCallback , int option)
        {
            this.Id = Id;
            // -1 marks a command that has not yet been given a command ID; set it through CmdID
            // once the command exists.
            this.cmdId = -1;
            this.title = title;
            this.tooltip = tooltip;
            this.hint = hint;
            this.position = position;
            this.iconId = iconId;
            this.callbackId = callbackId;
            this.enableCallback = enableCallback;
            // Index starts at 0 and is left to callers to assign.
            this.index = 0;
            this.option = option;
        }

        #region Private Data

        private int     Id;        
        private int     cmdId;
        private string  title;
        private string  tooltip;
        private string  hint;
        private int     position;
        private int     iconId;
        private string  callbackId;
        private string  enableCallback;
        private int     index;
        private int     option;

        #endregion // Private Data
        #region Public Properties

        public int ID
        {
            get { return Id; }
            set { Id = value; }
        }

        public int CmdID
        {
            get { return cmdId; }
            set { cmdId = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Tooltip
        {
            get { return tooltip; }
            set { tooltip = value; }
        }

        public string Hint
        {
            get { return hint; }
            set { hint = value; }
        }

        public int Position
        {
            get { return position; }
            set { position = value; }
        }

        public int IconID
        {
            get { return iconId; }
            set { iconId = value; }
        }

        public string CallbackID
        {
            get { return callbackId; }
            set { callbackId = value; }
        }

        public string EnableCallback
        {
            get { return enableCallback; }
            set { enableCallback = value; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public int Option
        {
            get { return option; }
            set { option = value; }
        }

        #endregion // Public Properties
    }//class
}//namespace
