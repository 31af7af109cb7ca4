using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// The asset bundles kept on the device, saved beside the platform save file. Only the list is
    /// saved; Init rebuilds the lookup by name after a load.
    /// </summary>
    [Serializable]
    public class BundleCache
    {
        [Serializable]
        public class Entry
        {
            public string name;
            public int hashCode;
        }

        public List<Entry> entries = new List<Entry>();

        [NonSerialized]
        private Dictionary<string, Entry> _entriesByName;

        public void Init()
        {
            if (entries == null)
            {
                entries = new List<Entry>();
            }

            // A later entry with the same name replaces an earlier one.
            _entriesByName = new Dictionary<string, Entry>();
            for (int i = 0; i < entries.Count; i++)
            {
                _entriesByName[entries[i].name] = entries[i];
            }
        }
    }
}
