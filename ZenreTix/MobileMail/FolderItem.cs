/*
 * Holds one folder's ID, display name and index, with Normalize removing NUL characters from both
 * strings.
 */
using System;
namespace ZenreTix.MobileMail
{
    public class FolderItem
    {
        public int Index = 0;
        public string UniqueID = "";
        public string Name = "";

        public FolderItem()
        {
        }
        public FolderItem(string id, string name, int index)
        {
            this.UniqueID = id;
            this.Name = name;
            this.Index = index;
        }
        /// <summary>
        /// Replace throws if either string is null, which the three-argument constructor allows.
        /// </summary>
        public void Normalize()
        {
            this.UniqueID = this.UniqueID.Replace("\0", "");
            this.Name = this.Name.Replace("\0", "");
        }
    }
}
