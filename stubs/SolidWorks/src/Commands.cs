// Stand-in for the CAD host's API: command manager, command groups with their items, command tabs.
using System.Collections.Generic;
using System.Linq;

namespace SolidWorks.Interop.sldworks
{
    public class CommandManagerImpl : ICommandManager
    {
        private static int nextCommandId = 1000;
        internal static int NewCommandId() { return nextCommandId++; }

        public CommandManagerImpl(int cookie) { Cookie = cookie; }
        public int Cookie { get; private set; }
        public Dictionary<int, CommandGroupImpl> Groups { get; } = new Dictionary<int, CommandGroupImpl>();
        public List<CommandTabImpl> Tabs { get; } = new List<CommandTabImpl>();
        /// <summary>Item user IDs remembered per group user ID (what the host keeps in its registry).</summary>
        public Dictionary<int, int[]> RegistryGroupData { get; } = new Dictionary<int, int[]>();

        public CommandGroupImpl FindGroup(int userId) { CommandGroupImpl g; return Groups.TryGetValue(userId, out g) ? g : null; }
        public CommandItem FindItemByCommandId(int commandId) { return Groups.Values.SelectMany(g => g.Items).FirstOrDefault(i => i.CommandID == commandId); }

        /// <summary>
        /// Nothing is read from the Windows registry. Only groups activated through
        /// CommandGroupImpl.Activate in this process are found, and an unknown user ID gives false
        /// with a null list.
        /// </summary>
        public bool GetGroupDataFromRegistry(int userId, out object idList)
        {
            int[] ids;
            if (RegistryGroupData.TryGetValue(userId, out ids)) { idList = ids.ToArray(); return true; }
            idList = null;
            return false;
        }

        public CommandGroup CreateCommandGroup2(int userId, string title, string toolTip, string hint, int position, bool ignorePreviousVersion, ref int errors)
        {
            if (Groups.ContainsKey(userId) && !ignorePreviousVersion) { errors = 1; return Groups[userId]; }
            var g = new CommandGroupImpl(this, userId, title, toolTip, hint, position);
            Groups[userId] = g;
            errors = 0;
            return g;
        }

        public CommandTab GetCommandTab(int documentType, string name) { return Tabs.FirstOrDefault(t => t.DocumentType == documentType && t.Name == name); }
        public bool RemoveCommandTab(CommandTab tab) { return tab is CommandTabImpl && Tabs.Remove((CommandTabImpl)tab); }

        public CommandTab AddCommandTab(int documentType, string name)
        {
            if (GetCommandTab(documentType, name) != null) return null;
            var t = new CommandTabImpl(documentType, name);
            Tabs.Add(t);
            return t;
        }

        public bool RemoveCommandGroup(int userId) { return Groups.Remove(userId); }
    }

    public class CommandItem
    {
        public string Name, HintString, ToolTip, CallbackFunction, EnableMethod;
        public int Position, ImageListIndex, UserId, MenuTBOption;
        public int CommandID = -1;
    }

    public class CommandGroupImpl : CommandGroup
    {
        private readonly CommandManagerImpl manager;

        public CommandGroupImpl(CommandManagerImpl manager, int userId, string title, string toolTip, string hint, int position)
        {
            this.manager = manager;
            UserId = userId; Title = title; ToolTip = toolTip; Hint = hint; Position = position;
        }

        public int UserId { get; private set; }
        public string Title { get; private set; }
        public string ToolTip { get; private set; }
        public string Hint { get; private set; }
        public int Position { get; private set; }
        public bool IsActive { get; private set; }
        public List<CommandItem> Items { get; } = new List<CommandItem>();

        public string LargeIconList { get; set; }
        public string SmallIconList { get; set; }
        public string SmallMainIcon { get; set; }
        public string LargeMainIcon { get; set; }
        public int ShowInDocumentType { get; set; }
        public bool HasToolbar { get; set; }
        public bool HasMenu { get; set; }

        public int AddCommandItem2(string name, int position, string hintString, string toolTip, int imageListIndex, string callbackFunction, string enableMethod, int userId, int menuTBOption)
        {
            Items.Add(new CommandItem
            {
                Name = name, Position = position, HintString = hintString, ToolTip = toolTip, ImageListIndex = imageListIndex,
                CallbackFunction = callbackFunction, EnableMethod = enableMethod, UserId = userId, MenuTBOption = menuTBOption
            });
            return Items.Count - 1;
        }

        /// <summary>
        /// No menu, toolbar or tab is built, unlike in the real host. Activating only assigns
        /// command IDs from the shared counter and records the item user IDs that
        /// GetGroupDataFromRegistry returns.
        /// </summary>
        public bool Activate()
        {
            foreach (var i in Items) if (i.CommandID < 0) i.CommandID = CommandManagerImpl.NewCommandId();
            IsActive = true;
            manager.RegistryGroupData[UserId] = Items.Select(i => i.UserId).ToArray();
            return true;
        }

        public int get_CommandID(int index) { return index >= 0 && index < Items.Count ? Items[index].CommandID : -1; }
    }

    public class CommandTabImpl : CommandTab
    {
        public CommandTabImpl(int documentType, string name) { DocumentType = documentType; Name = name; }
        public int DocumentType { get; private set; }
        public string Name { get; private set; }
        public List<CommandTabBoxImpl> Boxes { get; } = new List<CommandTabBoxImpl>();
        /// <summary>(box, command ID) pairs a separator was put before.</summary>
        public List<KeyValuePair<CommandTabBoxImpl, int>> Separators { get; } = new List<KeyValuePair<CommandTabBoxImpl, int>>();

        public CommandTabBox AddCommandTabBox() { var b = new CommandTabBoxImpl(); Boxes.Add(b); return b; }

        public bool AddSeparator(CommandTabBox box, int commandId)
        {
            var b = box as CommandTabBoxImpl;
            if (b == null || !b.CommandIds.Contains(commandId)) return false;
            Separators.Add(new KeyValuePair<CommandTabBoxImpl, int>(b, commandId));
            return true;
        }
    }

    public class CommandTabBoxImpl : CommandTabBox
    {
        public List<int> CommandIds { get; } = new List<int>();
        public List<int> TextDisplayStyles { get; } = new List<int>();

        public bool AddCommands(object commandIds, object textTypes)
        {
            var ids = commandIds as int[];
            var types = textTypes as int[];
            if (ids == null) return false;
            for (int i = 0; i < ids.Length; i++)
            {
                CommandIds.Add(ids[i]);
                TextDisplayStyles.Add(types != null && i < types.Length ? types[i] : 0);
            }
            return true;
        }
    }
}
