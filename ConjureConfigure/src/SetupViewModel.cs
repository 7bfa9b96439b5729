namespace ConjureConfigure
{
    using System;
    using System.IO;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Forms;
    using System.Linq;

    /// <summary>
    /// viewmodel of setup XAML window
    /// </summary>
    public class SetupViewModel : INotifyPropertyChanged
    {
        #region fields/components
        /// <summary>
        /// backing field for the included directories
        /// </summary>
        private ObservableCollection<string> _includedDirectories = new ObservableCollection<string>();
        /// <summary>
        /// backing field for the excluded directories
        /// </summary>
        private ObservableCollection<string> _excludedDirectories = new ObservableCollection<string>();
        /// <summary>
        /// backing field for IncludedSelectedIndex
        /// </summary>
        private int _includedSelectedIndex;
        /// <summary>
        /// backing field for ExcludedSelectedIndex
        /// </summary>
        private int _excludedSelectedIndex;
        #region for easiness
        /// <summary>
        /// bool indicator if libraries is included 
        /// </summary>
        private bool _chkLibraries;
        /// <summary>
        /// bool indicator if desktop is included 
        /// </summary>
        private bool _chkDesktop;
        /// <summary>
        /// bool indicator if start is included 
        /// </summary>
        private bool _chkStart;
        /// <summary>
        /// bool indicator if downloads is included 
        /// </summary>
        private bool _chkDownloads;
        /// <summary>
        /// bool indicator if chrome favorites are included 
        /// </summary>
        private bool _chkChrome;
        /// <summary>
        /// bool indicator if firefox favorites are included 
        /// </summary>
        private bool _chkFirefox;
        /// <summary>
        /// bool indicator if ie favorites are included 
        /// </summary>
        private bool _chkIE;
        #endregion
        /// <summary>
        /// number of maximum results
        /// </summary>
        private int _numberOfResults;
        /// <summary>
        /// width of search bar
        /// </summary>
        private int _widthOfBar;
        /// <summary>
        /// red value of color
        /// </summary>
        private int _redValue;
        /// <summary>
        /// blue value of color
        /// </summary>
        private int _blueValue;
        /// <summary>
        /// green value of color
        /// </summary>
        private int _greenValue;
        /// <summary>
        /// opacity of the bar
        /// </summary>
        private double _opacityOfBar;
        /// <summary>
        /// color of bar
        /// </summary>
        private string _colorOfBar;
        /// <summary>
        /// string hot key
        /// </summary>
        private string _hotKeyString;
        /// <summary>
        /// string array of included directories
        /// </summary>
        private string[] _included; 
        /// <summary>
        /// string array of excluded directories
        /// </summary>
        private string[] _excluded;
        /// <summary>
        /// string array of other settings
        /// </summary>
        private string[] _settings;
        #endregion

        #region properties

        /// <summary>
        /// get / set included directories
        /// </summary>
        public ObservableCollection<string> IncludedDirectories
        {
            get
            {
                return this._includedDirectories;
            }

            set
            {
                this._includedDirectories = value;
                // Replacing the whole collection raises this notification so that bound lists
                // rebind. Adding or removing items relies on ObservableCollection's own
                // notifications.
                this.OnPropertyChanged("IncludedDirectories");
            }
        }
 
        /// <summary>
        /// get / set excluded directories
        /// </summary>
        public ObservableCollection<string> ExcludedDirectories
        {
            get
            {
                return this._excludedDirectories;
            }

            set
            {
                this._excludedDirectories = value;
                // Replacing the whole collection raises this notification so that bound lists
                // rebind.
                this.OnPropertyChanged("ExcludedDirectories");
            }  
        }

        /// <summary>
        /// get / set selected index of included directories list
        /// </summary>
        public int IncludedSelectedIndex
        {
            get
            {
                return this._includedSelectedIndex;
            }

            set
            {
                this._includedSelectedIndex = value;
                this.OnPropertyChanged("IncludedSelectedIndex");
            }
        }
            
        /// <summary>
        /// get / set selected index of excluded directories list
        /// </summary>
        public int ExcludedSelectedIndex
        {
            get
            {
                return this._excludedSelectedIndex;
            }
            
            set
            {
                this._excludedSelectedIndex = value;
                this.OnPropertyChanged("ExcludedSelectedIndex");
            }
        }

        /// <summary>
        /// get / set libraries for direct indexing 
        /// </summary>
        public bool ChkLibraries
        {
            get
            {
                return this._chkLibraries;
            }

            set
            {
                this._chkLibraries = value;
                this.OnPropertyChanged("ChkLibraries");
            }
        }
 
        /// <summary>
        /// get / set desktop for direct indexing 
        /// </summary>
        public bool ChkDesktop
        {
            get
            {
                return this._chkDesktop;
            }

            set
            {
                this._chkDesktop = value;
                this.OnPropertyChanged("ChkDesktop");
            }
        }

        /// <summary>
        /// get / set Start menu for direct indexing 
        /// </summary>
        public bool ChkStart
        {
            get
            {
                return this._chkStart;
            }

            set
            {
                this._chkStart = value;
                this.OnPropertyChanged("ChkStart");
            }
        }
 
        /// <summary>
        /// get / set downloads for direct indexing 
        /// </summary>
        public bool ChkDownloads
        {
            get
            {
                return this._chkDownloads;
            }

            set
            {
                this._chkDownloads = value;
                this.OnPropertyChanged("ChkDownloads");
            }
        }
        
        /// <summary>
        /// get / set chrome favorites for direct indexing 
        /// </summary>
        public bool ChkChrome
        {
            get
            {
                return this._chkChrome;
            }

            set
            {
                this._chkChrome = value;
                this.OnPropertyChanged("ChkChrome");
            }
        }
        
        /// <summary>
        /// get / set firefox favorites for direct indexing 
        /// </summary>
        public bool ChkFirefox
        {
            get
            {
                return this._chkFirefox;
            }

            set
            {
                this._chkFirefox = value;
                this.OnPropertyChanged("ChkFirefox");
            }
        }

        /// <summary>
        /// get / set IE favorites for direct indexing 
        /// </summary>
        public bool ChkIE
        {
            get
            {
                return this._chkIE;
            }

            set
            {
                this._chkIE = value;
                this.OnPropertyChanged("ChkIE");
            }
        }

        /// <summary>
        /// get / set the maximum number of results
        /// </summary>
        public int NumberOfResults
        {
            get 
            {
                return _numberOfResults;
            }
            set 
            {
                _numberOfResults = value;
                OnPropertyChanged("NumberOfResults");
            }
        }

        /// <summary>
        /// get / set width of bar
        /// </summary>
        public int WidthOfBar
        {
            get 
            {
                return _widthOfBar;
            }
            set 
            {
                _widthOfBar = value;
                OnPropertyChanged("WidthOfBar");
            }
        }

        /// <summary>
        /// get / set the red value of the color for the bar
        /// </summary>
        public int RedValue
        {
            get 
            {
                return _redValue;
            }
            set 
            {
                _redValue = value;
                OnPropertyChanged("RedValue");
                // The colour string is always derived from the three components: red 57, green 89,
                // blue 73 give "#395949". X2 yields exactly two hex digits only for 0 to 255, so
                // components outside that range change the string's length.
                _colorOfBar = "#" + RedValue.ToString("X2") + GreenValue.ToString("X2") + BlueValue.ToString("X2");
                OnPropertyChanged("ColorOfBar");
            }
        }

        /// <summary>
        /// get / set the blue value of the color for the bar
        /// </summary>
        public int BlueValue
        {
            get
            {
                return _blueValue;
            }
            set
            {
                _blueValue = value;
                OnPropertyChanged("BlueValue");
                _colorOfBar = "#" + RedValue.ToString("X2") + GreenValue.ToString("X2") + BlueValue.ToString("X2");
                OnPropertyChanged("ColorOfBar");
            }
        }

        /// <summary>
        /// get / set the green value for the color for the bar
        /// </summary>
        public int GreenValue
        {
            get
            {
                return _greenValue;
            }
            set
            {
                _greenValue = value;
                OnPropertyChanged("GreenValue");
                _colorOfBar = "#" + RedValue.ToString("X2") + GreenValue.ToString("X2") + BlueValue.ToString("X2");
                OnPropertyChanged("ColorOfBar");
            }
        }

        /// <summary>
        /// get / set the opacity of the bar
        /// </summary>
        public double OpacityOfBar
        {
            get 
            {
                return _opacityOfBar;
            }
            set 
            {
                _opacityOfBar = value;
                OnPropertyChanged("OpacityOfBar");  
            }
        }

        /// <summary>
        /// get / set the color of the bar
        /// </summary>
        public string ColorOfBar
        {
            get 
            {
                return _colorOfBar;
            }

            set 
            {
                // Setting ColorOfBar directly does not update RedValue, GreenValue or BlueValue.
                // Only the constructor derives the components from the colour string.
                _colorOfBar = value;
                OnPropertyChanged("ColorOfBar");
                
            }
        }

        /// <summary>
        /// get / set the hot key string
        /// </summary>
        public string HotKeyString
        {
            get 
            {
                return _hotKeyString;
            }
            set 
            {
                _hotKeyString = value;
                OnPropertyChanged("HotKeyString");
            }
        }
        #endregion
        #region constructor
        /// <summary>
        /// constructor for viewmodel 
        /// </summary>
        public SetupViewModel()
        {
            // Loads the three ini files from the "settings" folder beside the executable and fills
            // the checkboxes, folder lists and bar settings. Each file is optional. Only
            // IOException is caught, which covers a missing file or folder.
            try
            {
                _included = File.ReadAllLines(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + 
                                        @"\settings\included_directories.ini");
            }
            catch (IOException)
            {
                // Without included_directories.ini, libraries, desktop, downloads and the Start
                // menu are checked and no folders are listed.
                _included = new string[4] { "win7_libraries", "desktop", "downloads", "start" };
            }
           // Keyword lines are matched exactly and case-sensitively. They must use the same tokens
           // that Save writes.
           if (_included.Contains("win7_libraries"))
           {
               ChkLibraries = true;
           }
           else
           {
               ChkLibraries = false;
           }

           if (_included.Contains("desktop"))
           {
               ChkDesktop = true;
           }
           else
           {
               ChkDesktop = false;
           }

           if (_included.Contains("downloads"))
           {
               ChkDownloads = true;
           }
           else
           {
               ChkDownloads = false;
           }

           if (_included.Contains("start"))
           {
               ChkStart = true;
           }
           else
           {
               ChkStart = false;
           }

           if (_included.Contains("chrome_favorites"))
           {
               ChkChrome = true;
           }
           else
           {
               ChkChrome = false;
           }

           if (_included.Contains("firefox_favorites"))
           {
               ChkFirefox = true;
           }
           else
           {
               ChkFirefox = false;
           }

           if (_included.Contains("ie_favorites"))
           {
               ChkIE = true;
           }
           else
           {
               ChkIE = false;
           }

            // Only lines that name an existing directory enter the list, so keyword lines normally
            // fall out here. Folders that no longer exist are dropped and are gone after the next
            // Save.
            foreach (string row in _included)
            {
                if (Directory.Exists(row))
                {
                    
                        // Duplicates are compared case-insensitively, and the first spelling met
                        // is kept.
                        if (IncludedDirectories.Count() != 0 && IncludedDirectories.Count(d => d.ToLower() == row.ToLower()) != 0)
                        {
                            continue;
                        }
                    
                    IncludedDirectories.Add(row);
                }
            }

            try
            {
                _excluded = File.ReadAllLines(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) +
                                      @"\settings\excluded_directories.ini");
            }
            catch (IOException)
            {
                // Without the file, no folders are excluded.
                _excluded = new string[0];
            }

            foreach (string row in _excluded)
            {
                if (Directory.Exists(row))
                {
 
                    if (ExcludedDirectories.Count() != 0 && ExcludedDirectories.Count(d => d.ToLower() == row.ToLower()) != 0)
                    {
                        continue;
                    }

                    ExcludedDirectories.Add(row);
                }
            }

            // Defaults are set before settings.ini is read, so a missing file, a missing key or an
            // unparsable value keeps these. ColorOfBar must stay in "#RRGGBB" form because the
            // block at the end parses it by position.
            NumberOfResults = 10;
            WidthOfBar = 800;
            OpacityOfBar = 0.85;
            ColorOfBar = "#395949";
            HotKeyString = "Control+Space";

            try
            {
                _settings = File.ReadAllLines(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) +
                                      @"\settings\settings.ini");
            }
            catch (IOException)
            {
                // Without settings.ini, all the defaults above stay.
                _settings = new string[0];
            }

            foreach (string line in _settings)
            {
                // Spaces are stripped so that the "Key = value" lines written by Save parse back.
                // A value therefore cannot keep spaces. Only the text between the first and second
                // '=' is used, and lines without '=' are skipped.
                string[] setting = line.Replace(" ", "").Split('=');
                if (setting.Length > 1)
                {
                    if (setting[0] == "Number_Of_Results")
                    {
                        try
                        {
                            // Only a non-numeric value is ignored here, which leaves the earlier
                            // default or earlier line in force. A key that appears twice keeps its
                            // last valid value.
                            NumberOfResults = Convert.ToInt32(setting[1]);
                        }
                        catch (FormatException)
                        {

                        }
                    }
                    else if (setting[0] == "Search_Bar_Width")
                    {
                        try
                        {
                            WidthOfBar = Convert.ToInt32(setting[1]);
                        }
                        catch (FormatException)
                        {

                        }
                    }
                    else if (setting[0] == "Search_Bar_Opacity")
                    {
                        try
                        {
                            OpacityOfBar = Convert.ToDouble(setting[1], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch (FormatException)
                        {

                        }
                    }
                    else if (setting[0] == "Search_Bar_Color")
                    {
                        ColorOfBar = setting[1];
                    }
                    else if (setting[0] == "Hot_Keys")
                    {
                        HotKeyString = setting[1];
                    }
                }
            }

            {
                // Turns the final ColorOfBar back into its three components. It expects '#'
                // followed by six hex digits: "#395949" gives red 0x39 = 57, green 0x59 = 89, blue
                // 0x49 = 73. A value shorter than seven characters or with non-hex digits keeps
                // the default colour, as an unparsable value of the other keys does.
                string color = ColorOfBar;

                // Each component setter rebuilds ColorOfBar from all three components, so after
                // the third line the colour is stored in the uppercase "#RRGGBB" form. The strings
                // built after the first two lines mix new and old components.
                try
                {
                    RedValue = Convert.ToInt32(color[1].ToString() + color[2], 16);
                    GreenValue = Convert.ToInt32(color[3].ToString() + color[4], 16);
                    BlueValue = Convert.ToInt32(color[5].ToString() + color[6], 16);
                }
                catch (Exception)
                {
                    RedValue = 0x39;
                    GreenValue = 0x59;
                    BlueValue = 0x49;
                }
            }
        }
        #endregion
        #region
        /// <summary>
        /// property changed event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// invokes the propert changed event handler
        /// </summary>
        /// <param name="propertyName">name of the INotifyPropertyChanged</param>
        private void OnPropertyChanged(string propertyName)
        {
            // A null field means no subscribers.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(
                    this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// method for opening a browse dialog in order for the user to
        /// select an included directory, and then updates the ObservableCollection
        /// of IncludedDirectories
        /// </summary>
        public void IncludeDirectory()
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();

            if (fbd.ShowDialog() == DialogResult.OK && Directory.Exists(fbd.SelectedPath))
            {
                // The path already exists, so CreateDirectory only returns its DirectoryInfo. The
                // name returned by DirectoryCapitalizationModel.GetProperDirectoryCapitalization
                // is what is stored and compared.
                string newDir = DirectoryCapitalizationModel.GetProperDirectoryCapitalization(Directory.CreateDirectory(fbd.SelectedPath));

                // The case-insensitive check matches the one used when loading, so one folder is
                // never listed twice in different case.
                if (IncludedDirectories.Count == 0 || IncludedDirectories.Count(d => d.ToLower() == newDir.ToLower()) == 0)
                {
                    IncludedDirectories.Add(newDir);
                }
            }
        }

        /// <summary>
        /// method for opening a browse dialog in order for the user to
        /// select an excluded directory, and then updates the ObservableCollection
        /// of ExcludedDirectories
        /// </summary>
        public void ExcludeDirectory()
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();

            if (fbd.ShowDialog() == DialogResult.OK && Directory.Exists(fbd.SelectedPath))
            {
                string newDir = DirectoryCapitalizationModel.GetProperDirectoryCapitalization(Directory.CreateDirectory(fbd.SelectedPath));

                // The case-insensitive check matches the one used when loading the excluded list.
                if (ExcludedDirectories.Count == 0 || ExcludedDirectories.Count(d => d.ToLower() == newDir.ToLower()) == 0)
                {
                    ExcludedDirectories.Add(newDir);
                }
            }
        }

        /// <summary>
        /// method to remove the selected included directory
        /// </summary>
        public void RemoveIncludedDirectory()
        {
            // -1 is the list's "nothing selected" value.
            if (IncludedDirectories.Count > 0 && IncludedSelectedIndex != -1)
            {
                IncludedDirectories.RemoveAt(IncludedSelectedIndex);
            }
        }

        /// <summary>
        /// method to remove the selected excluded directory
        /// </summary>
        public void RemoveExcludedDirectory()
        {
            // -1 is the list's "nothing selected" value.
            if (ExcludedDirectories.Count > 0 && ExcludedSelectedIndex != -1)
            {
                ExcludedDirectories.RemoveAt(ExcludedSelectedIndex);
            }
        }

        /// <summary>
        /// method to save setting input into the file ouput
        /// 
        /// also includes popup messages for if conjure is unable to 
        /// save because of file permissions
        /// </summary>
        public void Save()
        {
            try
            {
                // Each file is overwritten, not appended. Keyword lines come before folder paths.
                // The reader accepts any order, because it checks keywords with Contains and
                // folders with Directory.Exists.
                StreamWriter outFile = new StreamWriter(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) +
                                       @"\settings\included_directories.ini", false);

                if (ChkLibraries) outFile.WriteLine("win7_libraries");
                if (ChkDesktop) outFile.WriteLine("desktop");
                if (ChkStart) outFile.WriteLine("start");
                if (ChkDownloads) outFile.WriteLine("downloads");
                if (ChkChrome) outFile.WriteLine("chrome_favorites");
                if (ChkFirefox) outFile.WriteLine("firefox_favorites");
                if (ChkIE) outFile.WriteLine("ie_favorites");

                foreach (string row in IncludedDirectories)
                {
                    outFile.WriteLine(row);
                }

                // Each writer is closed before the next file is opened. If a later file fails, the
                // earlier ones have already been rewritten.
                outFile.Close();

                outFile = new StreamWriter(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) +
                                       @"\settings\excluded_directories.ini", false);

                foreach (string row in ExcludedDirectories)
                {
                    outFile.WriteLine(row);
                }

                outFile.Close();

                outFile = new StreamWriter(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) +
                                        @"\settings\settings.ini", false);

                // Keys and the "Key = value" layout must match the names the constructor parses.
                outFile.WriteLine("Number_Of_Results = " + NumberOfResults);
                outFile.WriteLine("Search_Bar_Width = " + WidthOfBar);
                outFile.WriteLine("Search_Bar_Opacity = " + OpacityOfBar.ToString(System.Globalization.CultureInfo.InvariantCulture));
                outFile.WriteLine("Search_Bar_Color = " + ColorOfBar);
                outFile.WriteLine("Hot_Keys = " + HotKeyString);

                outFile.Close();
            }
            catch (Exception)
            {
                // Any failure lands here, including a missing settings folder, not only a
                // permissions problem.
                System.Windows.MessageBox.Show("Settings could not be saved - please run as administrator");
            }
             
        }
        #endregion
    }
}
