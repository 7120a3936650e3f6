/*
 * Hands out sequential integer ids for string labels from a lazily created single instance, and
 * maps between labels and ids in both directions.
 */
using System.Collections.Generic;


namespace Ixvovia.Control
{
    class ControlManager
    {
        private static ControlManager instance;
        private Dictionary<string, int> IDs;
        private int lastID;



        private ControlManager()
        {
            IDs = new Dictionary<string, int>();
        }

        /// <summary>
        /// A duplicate label makes Add throw before lastID moves. Reset does not zero the counter,
        /// so ids handed out after it continue from the last one.
        /// </summary>
        public int CreateID(string label)
        {
            IDs.Add(label, lastID);
            return lastID++;
        }

        public void Reset()
        {
            IDs.Clear();
        }

        public int GetID(string label)
        {
            return IDs[label];
        }

        /// <summary>
        /// Linear scan that returns null for an unknown id, whereas GetID throws for an unknown
        /// label.
        /// </summary>
        public string GetLabel(int ID)
        {
            foreach (KeyValuePair<string, int> pair in IDs)
            {
                if (pair.Value == ID)
                {
                    return pair.Key;
                }

            }

            return null;
        }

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
