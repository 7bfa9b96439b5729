using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Data.OleDb;
using System.Data.Sql;
using System.Security.Principal;
using System.Reflection;
using System.Timers;

namespace ConjureApplication
{
    /// <summary>
    /// Builds the launcher's search list from files, folders, start-menu shortcuts and browser
    /// bookmarks, then keeps it current with FileSystemWatchers. Search and Watchmen are replaced
    /// and edited only through the WPF dispatcher, so handlers running on watcher or timer threads
    /// never touch them directly.
    /// </summary>
    public class DictionaryModel
    {
        [DllImport("shell32.dll")]
        private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder, bool fCreate);

        private List<string> _exclude = new List<string> { };

        // Need these at the global level so Worker Thread 1 can keep track of where the recursive dig is,
        // and Worker Thread 2 can monitor file/folder creates/changes/deletes/renames
        public List<SearchResult> Search = new List<SearchResult>();
        public List<FileSystemWatcher> Watchmen = new List<FileSystemWatcher>();

        // These files directories were specified in one of the settings/*.ini files when outdated/non-existent
        // Alternative defaults will be used instead
        private string[] _file_dirs;

        // Cache/static variables to hold algorithm speed
        public int TypingInterval;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so refreshBookmarks must
        /// hand its list changes over to the dispatcher.
        /// </summary>
        private Timer _bookmarksTimer = new Timer();
        
        public DictionaryModel()
        {
            // Work around to mitigate a problem with firefox, in which it would rename bookmarks file repetitively on first create/edit
            _bookmarksTimer.Interval = 200;
            // Each bookmark watcher event restarts this timer, so a burst of writes ends in a
            // single refresh 200 ms after the last one.
            _bookmarksTimer.Elapsed += refreshBookmarks;

            // Build search list and Windows file/folder monitors
            Build();
        }

        // Trawls user ~ directories for all files, adds SearchResult object using file name as String
        private List<SearchResult> recursiveFileDictionary(DirectoryInfo dir, int method)
        {
            List<SearchResult> _File_Tree = new List<SearchResult>();
            
            string path = dir.FullName;

            // Exclusion is a case-insensitive substring match on the full path, so an entry such
            // as "temp" also skips any folder whose path merely contains that text.
            foreach(var x in _exclude)
            {
                // Do not dig in excluded directories
                if (path.IndexOf(x, StringComparison.InvariantCultureIgnoreCase) > -1)
                    return _File_Tree;
            }

            try
            {
                // Method 0 adds this folder and its files, 1 adds folders only, 2 adds files only,
                // and 3 adds .lnk files only. Every method recurses into subfolders.
                if (method == 0 || method == 1) // this folder if regular/desktop folder
                {
                    _File_Tree.Add(new SearchResult
                    {
                        FilePath = path, FileName = Path.GetFileName(path),
                        DateModified = dir.LastWriteTime, FileType = "directory"
                    });
                }

                // Win7 Libraries, Program Files Folders, Shortcuts folders
                if (method == 0 || method == 2 || method == 3)
                {
                    string filter = method == 3 ? "*.lnk" : "*";
                    foreach (FileInfo fileInfo in dir.GetFiles(filter))
                    {
                        // Hidden entries are skipped. A file that is only a system file, without
                        // the hidden flag, is still added.
                        if ((fileInfo.Attributes & FileAttributes.Hidden) == 0) // not a system/hidden file
                        {
                            string file_path = fileInfo.FullName;
                            string ext = Path.GetExtension(file_path);
                            string fname = Path.GetFileName(file_path);

                            // strip the .lnk extension for the file name
                            if (ext == ".lnk")
                            {
                                // Drops the four characters of ".lnk", so "Word.lnk" becomes
                                // "Word". The check is case-sensitive, so ".LNK" keeps its
                                // extension.
                                fname = fname.Remove(fname.Length - 4);
                            }

                            _File_Tree.Add(new SearchResult
                            {
                                FilePath = file_path, FileName = fname,
                                FileType = ext, DateModified = fileInfo.LastWriteTime
                            });
                        }
                    }
                }

                // Recursively dig into subfolders (overloaded method, for normal directories (not Libraries))

                foreach (DirectoryInfo subDir in dir.GetDirectories())
                {
                    // Each subfolder repeats the exclusion check, so an excluded subtree is cut
                    // off at its root while the folders above it are kept.
                    _File_Tree.AddRange(recursiveFileDictionary(subDir, method));
                }
                
            }
            catch (Exception)
            {
                // Access Denied / Permissions
            }

            return _File_Tree;

        }

        // Walks through the win7 libraries folder, and opens all the .library-ms files
        // Recursive dig all the directories specified within these .library-ms files
        // Good examples of these files are "My_Research", "Video", "Pictures", etc that come with Win7 or Vista
        private List<SearchResult> recursiveFileDictionaryLibraries(DirectoryInfo dir, int method)
        {
            List<SearchResult> _File_Tree = new List<SearchResult>();
            var library_strings = getLibStrings(dir);

            foreach (var lib_string in library_strings)
            {
                try
                {
                    // CreateDirectory returns the existing folder, or creates a missing one, so a
                    // library location that no longer exists is created on disk before it is
                    // walked.
                    _File_Tree.AddRange(recursiveFileDictionary(Directory.CreateDirectory(lib_string), method));
                }
                catch (Exception)
                {
                }
            }

            return _File_Tree;
        }

        // This method digs into the .library-ms files it is given, and returns a List of path-strings from each <url>
        private List<string> getLibStrings(DirectoryInfo dir)
        {
            List<string> library_strings = new List<string>();

            // Find all .library-ms files in directory
            foreach (FileInfo fileInfo in dir.GetFiles("*"))
            {
                // Read all lines in each .library-ms file
                foreach (var line in File.ReadAllLines(fileInfo.FullName))
                {
                    // Find those lines that contain <url>...</url>
                    if (line.Contains("<url>") && line.Contains("</url>"))
                    {
                        string row = line.Trim();
                        // Takes the text between the tags of a trimmed "<url>PATH</url>" line.
                        // Five characters are skipped for "<url>" and 11 are removed for both
                        // tags, so "<url>C:\Docs</url>" gives "C:\Docs". Anything else on the line
                        // shifts the cut.
                        int length = row.Length-11;
                        row = row.Substring(5, length);

                        library_strings.Add(row);
                    }
                }
            }

            return library_strings;
        }

        // This handles created and deleted events from a filesystem watcher
        // Resolves event, and adds/removes SearchResult(s) within Search list
        private void watcherOnChanged(object sender, FileSystemEventArgs e)
        {
            // Excluded paths are filtered here too, because watchers cover whole subtrees and
            // report items inside excluded folders.
            if (_exclude.Any(x => e.FullPath.IndexOf(x, StringComparison.InvariantCultureIgnoreCase) > -1))
                return;

            // Invoke blocks the watcher thread until the UI thread has applied the change, so the
            // events are applied one at a time.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Only Created and Deleted are wired to this handler. Other change types fall
                // through the switch and do nothing.
                switch ((e.ChangeType).ToString())
                {
                    case "Created":
                        SearchResult created = new SearchResult();
                        created.FilePath = e.FullPath;
                        created.FileName = Path.GetFileName(e.FullPath);
                        created.DateModified = DateTime.Now;

                        // An event gives no file-or-folder flag, so anything that is not an
                        // existing file is taken as a folder. That includes a file deleted before
                        // this runs.
                        if (File.Exists(created.FilePath))
                        {
                            created.FileType = Path.GetExtension(created.FilePath);
                            if (created.FileType == ".lnk")
                            {
                                created.FileName = created.FileName.Remove(created.FileName.Length - 4);
                            }
                        }
                        else
                        {
                            created.FileType = "directory";
                        }

                        // Skips a path that is already listed, so a repeated Created event does
                        // not add a second entry.
                        if(!Search.Any(x => x.FilePath == created.FilePath))
                            Search.Add(created);
                        break;
                    case "Deleted": // Search for path, delete if found
                        // The first entry with this path is removed, then the items under it
                        // when it was a folder.
                        if (Search.Any(x => x.FilePath == e.FullPath))
                            Search.RemoveAt(Search.FindIndex(x => x.FilePath == e.FullPath));
                        Search.RemoveAll(x => x.FilePath != null && x.FilePath.StartsWith(e.FullPath + "\\", StringComparison.Ordinal));
                        break;
                }
            }));
        }

        // This handles renamed events from a filesystem watcher
        // Resolves event, and modifies SearchResult(s) within Search list
        private void watcherOnRenamed(object sender, RenamedEventArgs e)
        {
            if (_exclude.Any(x => e.FullPath.IndexOf(x, StringComparison.InvariantCultureIgnoreCase) > -1))
                return;

            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SearchResult renamed = new SearchResult();
                    renamed.FilePath = e.FullPath;
                    renamed.FileName = Path.GetFileName(e.FullPath);

                    if (File.Exists(renamed.FilePath))
                    {
                        renamed.FileType = Path.GetExtension(renamed.FilePath);
                        if (renamed.FileType == ".lnk")
                        {
                            renamed.FileName = renamed.FileName.Remove(renamed.FileName.Length - 4);
                        }
                    }
                    else
                    {
                        renamed.FileType = "directory";
                    }
                    renamed.DateModified = DateTime.Now;

                    // A rename of a path that was never listed is ignored rather than added. When
                    // a folder is renamed, its children keep their old paths.
                    if (Search.Any(x => x.FilePath == e.OldFullPath))
                    {
                        Search[Search.FindIndex(i => i.FilePath == e.OldFullPath)] = renamed;
                    }
                }));
        }
        
        private void bookmarksChanged(object sender, FileSystemEventArgs e)
        {
            // Firefox has a problem if we attempt to read a file (any file, any time) while its saving bookmarks
            // instead of stopping and starting repeatedly, we're going to dodge this at 200ms intervals.
            _bookmarksTimer.Stop();
            _bookmarksTimer.Start();
        }

        private void bookmarksRenamed(object sender, FileSystemEventArgs e)
        {
            _bookmarksTimer.Stop();
            _bookmarksTimer.Start();
        }

        // prevents multiple events from messing with the settings file at once
        private void refreshBookmarks(object sender, EventArgs e)
        {
            // Stopped at once so that one batch of events leads to one refresh.
            _bookmarksTimer.Stop();

            // Get newest bookmarks, then push them up in front of the Search results list object, outside of the dispatcher
            List<SearchResult> _Bookmarks = new List<SearchResult>();

            // These checks are made on the same settings entries that Build read, so the sources
            // refreshed here match the ones watched there.
            if (_file_dirs.Contains("ie_favorites"))
            {
                try
                {
                    string ie_bookmarkPath = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
                    _Bookmarks.AddRange(InternetExplorerFavorites(Directory.CreateDirectory(ie_bookmarkPath)));
                }
                catch(Exception)
                {
                }
            }

            if (_file_dirs.Contains("chrome_favorites"))
            {
                try
                {
                    string chrome_bookmarkPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Google\Chrome\User Data\Default";
                    _Bookmarks.AddRange(ChromeBookmarks(chrome_bookmarkPath));
                }
                catch (Exception)
                {
                }
            }

            if (_file_dirs.Contains("firefox_favorites"))
            {
                try
                {
                    DirectoryInfo mozillaFirefoxProfiles = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Mozilla\Firefox\Profiles");
                    foreach (DirectoryInfo dir in mozillaFirefoxProfiles.GetDirectories("*"))
                    {
                        foreach (FileInfo file in dir.GetFiles("*.sqlite"))
                        {
                            string fname = Path.GetFileName(file.FullName);
                            if (fname == "places.sqlite")
                            {
                                string bookmarkPath = file.FullName;
                                _Bookmarks.AddRange(FirefoxBookmarks(bookmarkPath));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Must add them from the dispatcher thread otherwise Search object gets confused and we get runtime errors
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // First remove old bookmarks from Search list
                Search.RemoveAll(r => r.FileType == "internet explorer favorite"
                    || r.FileType == "google chrome bookmark" || r.FileType == "mozilla firefox bookmark");

                // Now add any new bookmarks, if there are any
                Search.AddRange(_Bookmarks);
            }));
        }

        // Grab Internet Explorer Favorites (.url shortcut files) from the non-standard c:users{profile}:Favorites file path
        private List<SearchResult> InternetExplorerFavorites(DirectoryInfo dir)
        {
            List<SearchResult> _IE_Bookmarks = new List<SearchResult>();

            try
            {
                foreach (FileInfo fileInfo in dir.GetFiles("*.url"))
                {
                    if ((fileInfo.Attributes & FileAttributes.Hidden) == 0) // not a system/hidden file
                    {
                        SearchResult ie_site = new SearchResult();
                        string path = fileInfo.FullName;
                        string filename = Path.GetFileName(path);

                        // Ensure no process is holding onto the file (so we can read it)
                        string[] contents = new string[] { };
                        try
                        {
                            // A .url file that is locked still gets an entry, but with no
                            // FilePath.
                            contents = File.ReadAllLines(path);
                        }
                        catch (IOException)
                        {
                            // Process is holding onto file exclusively, can't get any new bookmarks
                            // seems to happen with IE for some reason - possibly when files are downloaded?
                        }

                        foreach (var line in contents)
                        {
                            // Split at the first '=' only, so a URL that itself contains '='
                            // stays whole.
                            string[] key_value = line.Split(new[] { '=' }, 2);
                            if (key_value[0] == "URL")
                                ie_site.FilePath = key_value[1];
                        }

                        // Drops the four characters of ".url" from the display name.
                        ie_site.FileName = filename.Remove(filename.Length - 4);
                        ie_site.FileType = "internet explorer favorite";
                        ie_site.DateModified = fileInfo.LastWriteTime;
                        _IE_Bookmarks.Add(ie_site);
                    }
                }

                foreach (DirectoryInfo directory in dir.GetDirectories())
                {
                    _IE_Bookmarks.AddRange(InternetExplorerFavorites(directory));
                }
            }
            catch(Exception)
            {
            }

            return _IE_Bookmarks;
        }

        // Google Chrome stores its bookmarks in a json-like file, so we can parse it line by line
        private List<SearchResult> ChromeBookmarks(string bookmarkPath)
        {
            List<SearchResult> _Chrome_Bookmarks = new List<SearchResult>();
            try
            {
                string[] lines = File.ReadAllLines(bookmarkPath + @"\Bookmarks");
                int i = 0;
                foreach(var line in lines)
                {
                    try
                    {
                        // url
                        var url = line.Split(new string[] { "\"url\": \"" }, StringSplitOptions.None);
                        if (url.Length == 2)
                        {
                            // filename
                            var url_name = lines[i - 2].Split(new string[] { "\"name\": \"" }, StringSplitOptions.None);
                            if (url_name.Length == 2)
                            {
                                var file_name = url_name[1].Remove(url_name[1].Length - 1);
                                // date added
                                var url_date_added = lines[i - 4].Split(new string[] { "\"date_added\": \"" }, StringSplitOptions.None);
                                if (url_date_added.Length == 2)
                                {
                                    SearchResult chrome_bookmark = new SearchResult();
                                    // The last character of the value, its closing quote, is cut
                                    // off.
                                    chrome_bookmark.FilePath = url[1].Remove(url[1].Length - 1);
                                    // Cuts two characters in all, the quote and the comma, from a
                                    // line such as "name": "Foo",
                                    chrome_bookmark.FileName = file_name.Remove(file_name.Length - 1);
                                    chrome_bookmark.FileType = "google chrome bookmark";
                                    // The list is rebuilt on each change, so every bookmark gets
                                    // the refresh time rather than Chrome's date_added.
                                    chrome_bookmark.DateModified = DateTime.Now;

                                    _Chrome_Bookmarks.Add(chrome_bookmark);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    i++;
                }
            }
            catch (Exception)
            {
            }

            return _Chrome_Bookmarks;
        }
        
        // Firefox uses a sqlite database to store their favorites, but the url/name strings are the only things we need, so we can grab pretty quickly through queries
        private List<SearchResult> FirefoxBookmarks(string path_to_db)
        {
            List<SearchResult> _FF_Bookmarks = new List<SearchResult>();

            try
            {
                // This is done because Firefox continuously updates their database, and locks the file for writing
                // Which prevents us from reading. To dodge this, we're making a copy of the file just for our use
                string path_to_dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string path_to_copied_db = path_to_dir + "\\ff.tmp";
                // Overwrites a single ff.tmp next to the executable. Each profile's database is
                // copied to it in turn, and it must be read before the next copy.
                File.Copy(path_to_db, path_to_copied_db, true);
                path_to_db = path_to_copied_db;

                // Connect to sqlite database
                // The using blocks release the copy even when a read throws.
                using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + path_to_db + ";Version=3;Compress=True;Read Only=True;"))
                using (System.Data.SQLite.SQLiteCommand cmd = conn.CreateCommand())
                {
                    conn.Open();

                    // Only titled bookmarks whose URL contains "http" are listed, which leaves out
                    // folders and place: queries.
                    cmd.CommandText = "SELECT moz_bookmarks.title,moz_places.url FROM moz_bookmarks LEFT JOIN moz_places WHERE moz_bookmarks.fk = moz_places.id AND moz_bookmarks.title != 'null' AND moz_places.url LIKE '%http%';";

                    // Query all the (url string, filename string) pairs out of the database
                    using (System.Data.SQLite.SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // 0 = Title/Desc Content/Filename, 1 = Url
                            SearchResult ff_bookmark = new SearchResult();
                            ff_bookmark.FilePath = (string)reader[1];
                            ff_bookmark.FileName = (string)reader[0];
                            ff_bookmark.FileType = "mozilla firefox bookmark";
                            ff_bookmark.DateModified = DateTime.Now;
                            _FF_Bookmarks.Add(ff_bookmark);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return _FF_Bookmarks;
        }

        public void Build()
        {
            // Create the file dictionary for the search engine to utilize for DeepDig
            // Create a global watcher for files/folders that are added/modified/deleted after the application starts
            List<SearchResult> _Search = new List<SearchResult> { };
            List<FileSystemWatcher> _Watchmen = new List<FileSystemWatcher>() { };
            List<string> dig_directories = new List<string> { };
            
            // Load path to common start menu
            StringBuilder commonStartMenuPath = new StringBuilder(260);
            // The all-users Start Menu, the same for every user. The path buffer holds 260
            // characters, the MAX_PATH length.
            SHGetSpecialFolderPath(IntPtr.Zero, commonStartMenuPath, (int)Environment.SpecialFolder.CommonStartMenu, false);

            // The exclusion list is loaded on the dispatcher because the watcher handlers read
            // _exclude.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Load directories that have been excluded from search 
                // These directories will not be added to the Search List
                try
                {
                    string excluded_directories_file_path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\settings\\excluded_directories.ini";
                    // A blank line would be found in every path, so blank lines are skipped.
                    _exclude = File.ReadAllLines(excluded_directories_file_path).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
                }
                catch (IOException)
                {
                    _exclude = new List<string>();
                }
            }));

            // Load directories that are allowed to be added to search list and file dictionary
            try
            {
                string path_to_dirs = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\settings\\included_directories.ini";
                // Each line is either a keyword, such as "desktop", or a folder path. The folder
                // paths are handled in the loop further down.
                _file_dirs = File.ReadAllLines(path_to_dirs);
            }
            catch (IOException)
            {
                // These defaults are used only when the file cannot be read. An empty file enables
                // nothing.
                _file_dirs = new string[] { "win7_libraries", "desktop", "downloads", "start", "ie_favorites", "chrome_favorites", "firefox_favorites" };
            }

            if (_file_dirs.Contains("win7_libraries"))
            {
                // Win7 Library Directories
                string winUserLibraries = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Microsoft\Windows\Libraries";
                DirectoryInfo dir = Directory.CreateDirectory(winUserLibraries);

                _Search.AddRange(recursiveFileDictionaryLibraries(dir, 0));
                // Library folders are watched through their target locations, not through the
                // Libraries folder itself.
                dig_directories.AddRange(getLibStrings(dir));
            }

            if (_file_dirs.Contains("desktop"))
            {
                // Desktop Directory (+ subfolders and files)
                string winUserDesktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                DirectoryInfo dir = Directory.CreateDirectory(winUserDesktop);
                _Search.AddRange(recursiveFileDictionary(dir, 0));
                dig_directories.Add(winUserDesktop);
            }

            if (_file_dirs.Contains("downloads"))
            {
                // Users Downloads Directory            
                string winUserDownloads = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\Downloads";
                DirectoryInfo dir = Directory.CreateDirectory(winUserDownloads);
                _Search.AddRange(recursiveFileDictionary(dir, 0));
                dig_directories.Add(winUserDownloads);
            }

            if (_file_dirs.Contains("start"))
            {
                // Load shortcuts that are in suggested directories
                // Start Menu - suggest applications that are in your start menu (shortcuts)
                // Application Directory - suggest applications that are in either your application folder or the windows system applications
                string winStartMenu = commonStartMenuPath.ToString();
                string winUserStartMenu = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
                DirectoryInfo winStartMenuDir = Directory.CreateDirectory(winStartMenu);
                DirectoryInfo winUserStartMenuDir = Directory.CreateDirectory(winUserStartMenu);

                // Directory/File objects generated, now combine them into the complete directory
                _Search.AddRange(recursiveFileDictionary(winUserStartMenuDir, 3));
                _Search.AddRange(recursiveFileDictionary(winStartMenuDir, 3));
                dig_directories.Add(winStartMenu);
                dig_directories.Add(winUserStartMenu);
            }

            // Load Bookmarks that are excluded from the file watcher
            if (_file_dirs.Contains("ie_favorites"))
            {
                try
                {
                    // Internet Explorer Favorites
                    string ie_bookmarkPath = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
                    _Search.AddRange(InternetExplorerFavorites(Directory.CreateDirectory(ie_bookmarkPath)));

                    // Watch internet explorer favorites directory
                    FileSystemWatcher ie = new FileSystemWatcher();
                    ie.Path = ie_bookmarkPath;
                    ie.Filter = "*.url";
                    ie.NotifyFilter = NotifyFilters.LastWrite
                                        | NotifyFilters.FileName
                                        | NotifyFilters.DirectoryName;

                    // Subfolders are watched because InternetExplorerFavorites recurses into them.
                    ie.IncludeSubdirectories = true;
                    ie.Changed += new FileSystemEventHandler(bookmarksChanged);
                    ie.Created += new FileSystemEventHandler(bookmarksChanged);
                    ie.Deleted += new FileSystemEventHandler(bookmarksChanged);
                    ie.Renamed += new RenamedEventHandler(bookmarksRenamed);
                    ie.EnableRaisingEvents = true;
                    _Watchmen.Add(ie);

                }
                catch (Exception)
                {
                }
            }

            if (_file_dirs.Contains("chrome_favorites"))
            {
                try
                {
                    // Google Chrome Bookmarks
                    // Sqlite3 database exists, but is confidential under an encryption key and not user-readable
                    string googleChromeUserData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Google\Chrome\User Data\Default";
                    _Search.AddRange(ChromeBookmarks(googleChromeUserData));

                    // Watch google chrome favorites directory
                    FileSystemWatcher gc = new FileSystemWatcher();
                    gc.Path = googleChromeUserData;
                    // The filter is matched without regard to case, so the "Bookmarks" file is
                    // caught. Only Changed events are wired here.
                    gc.Filter = "bookmarks";
                    gc.NotifyFilter = NotifyFilters.LastWrite
                                        | NotifyFilters.FileName
                                        | NotifyFilters.DirectoryName;

                    gc.IncludeSubdirectories = true;
                    gc.Changed += new FileSystemEventHandler(bookmarksChanged);
                    gc.EnableRaisingEvents = true;
                    _Watchmen.Add(gc);
                }
                catch (Exception)
                {
                }
            }

            if (_file_dirs.Contains("firefox_favorites"))
            {
                try
                {
                    // Mozilla Firefox Bookmarks
                    // Sqlite3 databse exists as specified by this function
                    DirectoryInfo mozillaFirefoxProfiles = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Mozilla\Firefox\Profiles");
                    foreach (DirectoryInfo dir in mozillaFirefoxProfiles.GetDirectories("*"))
                    {
                        foreach (FileInfo file in dir.GetFiles("*.sqlite"))
                        {
                            string fname = Path.GetFileName(file.FullName);
                            if (fname == "places.sqlite")
                            {
                                string path_to_bookmarks_db = file.FullName;
                                _Search.AddRange(FirefoxBookmarks(path_to_bookmarks_db));

                                // Watch firefox favorites db
                                string mozillaFFProfile = dir.FullName;

                                FileSystemWatcher ff = new FileSystemWatcher();
                                ff.Path = mozillaFFProfile;
                                // All .sqlite files in the profile trigger a refresh, not only
                                // places.sqlite.
                                ff.Filter = "*.sqlite";
                                ff.NotifyFilter = NotifyFilters.LastWrite
                                                    | NotifyFilters.FileName
                                                    | NotifyFilters.DirectoryName;

                                ff.IncludeSubdirectories = true;
                                ff.Changed += new FileSystemEventHandler(bookmarksChanged);
                                ff.EnableRaisingEvents = true;
                                _Watchmen.Add(ff);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Directories given by path in the settings file, unless excluded
            foreach (string included_dir in _file_dirs)
            {
                // Keyword lines are not folders, so Directory.Exists passes them over. Only real
                // folder paths get walked here.
                if (Directory.Exists(included_dir) && !_exclude.Any(x => included_dir.IndexOf(x, StringComparison.InvariantCultureIgnoreCase) > -1))
                {
                    _Search.AddRange(recursiveFileDictionary(Directory.CreateDirectory(included_dir), 0));
                    dig_directories.Add(included_dir);
                }
            }
            
            // Add extra commands to the search list
            _Search.Add(new SearchResult { FilePath = "Configure/Settings", FileName = "Configure Conjure", FileType = "conjure command", DateModified = DateTime.Now });
            _Search.Add(new SearchResult { FilePath = "Exit/Quit", FileName = "Exit Conjure", FileType = "conjure command", DateModified = DateTime.Now });
            // Ensure Search list contains no duplicates
            // Duplicates are possible due to Bookmarks
            _Search = _Search.Distinct().ToList();

            // Add a watcher to all folders and subfolders within the base directory
            foreach (string row in dig_directories)
            {
                try
                {
                    // A watcher is created for each dig directory. A path that appears twice is
                    // watched twice, and the events are then handled twice.
                    FileSystemWatcher watcher = new FileSystemWatcher();
                    watcher.Path = row;
                    watcher.Filter = "*";
                    watcher.NotifyFilter = NotifyFilters.LastWrite
                                            | NotifyFilters.FileName
                                            | NotifyFilters.DirectoryName;

                    watcher.IncludeSubdirectories = true;

                    // Need these events to catch items added to the initial search list after startup
                    watcher.Created += new FileSystemEventHandler(watcherOnChanged);
                    watcher.Deleted += new FileSystemEventHandler(watcherOnChanged);
                    watcher.Renamed += new RenamedEventHandler(watcherOnRenamed);

                    // Add to List of watchers
                    watcher.EnableRaisingEvents = true;
                    _Watchmen.Add(watcher);
                }
                catch (ArgumentException)
                {
                }
            }

            // The lists are swapped by reference on the UI thread. Watchers created earlier than
            // this can still fire against the previous list.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Search = _Search;
                Watchmen = _Watchmen;
            }));

            // Once the dictionary is being built, select an appropriate response interval based on size
            var rows = _Search.Count;

            // Larger lists get a longer typing delay: up to 99,999 rows gives 50, up to 499,999
            // gives 100, up to 699,999 gives 360, and anything above gives 500.
            if (rows < 100000)
            {
                TypingInterval = 50;
            }
            else if (rows >= 100000 && rows < 500000)
            {
                TypingInterval = 100;
            }
            else if (rows >= 500000 && rows < 700000)
            {
                TypingInterval = 360;
            }
            else
            {
                TypingInterval = 500;
            }
        }
    }
}
