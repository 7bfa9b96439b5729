namespace ConjureApplication
{
    using System;

    /// <summary>
    /// One entry of the search index: a file, folder, shortcut, bookmark or built-in command.
    /// Two results are equal when path, name and type are equal; DateModified is left out, since
    /// bookmarks are stamped with the time they are read.
    /// </summary>
    public class SearchResult
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public DateTime DateModified { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as SearchResult;
            return other != null && FilePath == other.FilePath && FileName == other.FileName && FileType == other.FileType;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (FilePath ?? "").GetHashCode();
                hash = hash * 31 + (FileName ?? "").GetHashCode();
                return hash * 31 + (FileType ?? "").GetHashCode();
            }
        }
    }
}
