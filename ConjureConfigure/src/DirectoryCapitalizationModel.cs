namespace ConjureConfigure
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Spells a folder's path as it stands on disk.
    /// </summary>
    public static class DirectoryCapitalizationModel
    {
        /// <summary>
        /// Returns the folder's full path with every name spelled as it is on disk and the drive
        /// letter upper case, so that one folder given in another case keeps one spelling.
        /// </summary>
        public static string GetProperDirectoryCapitalization(DirectoryInfo dirInfo)
        {
            DirectoryInfo parentDirInfo = dirInfo.Parent;
            if (parentDirInfo == null)
            {
                return dirInfo.Name.ToUpper();
            }

            // The names are compared ignoring case here, since not every file system's listing
            // does so.
            string name = parentDirInfo.GetDirectories().First(d => string.Equals(d.Name, dirInfo.Name, StringComparison.OrdinalIgnoreCase)).Name;
            return Path.Combine(GetProperDirectoryCapitalization(parentDirInfo), name);
        }
    }
}
