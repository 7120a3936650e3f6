using System.Collections.Generic;

namespace Ixvovia.Control
{
    /// <summary>
    /// Lazily created singleton that hands out sequential integer IDs, starting at 0, keyed by
    /// label.
    /// </summary>
    class ControlManager
    {
        private ControlManager()
        {
            this.IDs = new Dictionary<string, int>();
        }
               
        public int CreateID(string label)
        {
            // A label registered twice throws ArgumentException, so each label gets exactly one
            // ID.
            IDs.Add(label, this.lastID);
            this.lastID++;
            return this.lastID - 1;
        }

        public int GetID(string label)
        {
            return IDs[label];
        }

        /// <summary>
        /// Linear search by value; returns null when no label has this ID.
        /// </summary>
        public string GetLabel(int ID)
        {
            foreach (KeyValuePair<string, int> ID_pair in IDs)
            { 
                if(ID_pair.Value == ID)
                {
                    return ID_pair.Key;
                }
            }
          
            return null;

        }

        static ControlManager instance;

        Dictionary<string, int> IDs;

        int lastID;

        public static ControlManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ControlManager();
                }
                return instance;
            }
        }
    }
}
