using System;
using SolidWorks.Interop.swconst;

namespace Ixvovia.Control
{
    /// <summary>
    /// Holds everything needed to register one toolbar or menu command with the host's command
    /// manager. The callback fields are method names resolved by the host by string, so a rename of
    /// the target method silently breaks the command.
    /// </summary>
    public class ControlProperties
    {
        private int     Id;
        private int     cmdId;          // The index of this command in its command group
        private string  title;          // The title of the command
        private string  tooltip;        // The name of the command that is displayed in ToolTip.
        private string  hint;           // Status bar help text.
        private int     position;       // Zero-based position of the command in the group.
        private int     iconId;         // Zero-based index to the icon list for this command.
        private string  callbackId;     // Indicates the method name in command group that is invoked when the command is clicked.
        private string  enableCallback; // Indicates the method name in command group that is called when enabling the command.
        private int     index;          // The item index which is specified if the control for this command is CommandLink 
        /// <summary>
        /// Combine values such as menu and toolbar item flags with bitwise OR.
        /// </summary>
        private int     option;         // A bitmask of swCommandItemType_e type values

        public ControlProperties(int Id, 
                                string title, 
                                string tooltip, 
                                string hint, 
                                int position, 
                                int iconId, 
                                string callbackId, 
                                string enableCallback, 
                                int option)
        {
            // ID is the caller's own identifier, kept apart from cmdId, which the host assigns.
            this.Id =               Id;
            // -1 marks a command not yet registered; the real index is assigned after the command
            // group is created.
            this.cmdId =            -1;           
            this.title =            title;
            this.tooltip =          tooltip;
            this.hint =             hint;
            this.position =         position;
            this.iconId =           iconId;
            this.callbackId =       callbackId;
            this.enableCallback =   enableCallback;
            // Only meaningful for CommandLink controls, so it starts at 0 and is set later if
            // needed.
            this.index =            0;
            this.option =           option;
        }

        public int ID
        {
            get
            {
                return Id;
            }
            set
            {
                Id = value;
            }
        }

        public int CmdID
        {
            get
            {
                return cmdId;
            }
            set
            {
                cmdId = value;
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public string Tooltip
        {
            get
            {
                return tooltip;
            }
            set
            {
                tooltip = value;
            }
        }

        public string Hint
        {
            get
            {
                return hint;
            }
            set
            {
                hint = value;
            }
        }

        public int Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        public int IconID
        {
            get
            {
                return iconId;
            }
            set
            {
                iconId = value;
            }
        }

        public string CallbackID
        {
            get
            {
                return callbackId;
            }
            set
            {
                callbackId = value;
            }
        }

        public string EnableCallback
        {
            get
            {
                return enableCallback;
            }
            set
            {
                enableCallback = value;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }

        public int Option
        {
            get
            {
                return option;
            }
            set
            {
                option = value;
            }
        }
    }
}
