/*
 * Tests SetupViewModel's loading of the three settings files, its defaults, colour parsing, folder
 * removal and colour rebuilding, plus DirectoryCapitalizationModel. Each test starts from deleted
 * settings files, writes only what it needs and makes folders under a fresh temporary directory
 * that Dispose removes.
 */
namespace ConjureTests
{
    using System;
    using System.IO;
    using ConjureConfigure;
    using Xunit;

    /// <summary>
    /// These tests share the settings folder beside ConjureConfigure.exe, so they stay in one class.
    /// </summary>
    public class SetupViewModelTests : IDisposable
    {
        /// <summary>
        /// The view model reads from this folder, which sits beside the ConjureConfigure assembly.
        /// </summary>
        private static readonly string SettingsDir = Path.Combine(Path.GetDirectoryName(typeof(SetupViewModel).Assembly.Location), "settings");
        /// <summary>
        /// A new GUID for each test object keeps the folders of separate tests apart.
        /// </summary>
        private readonly string _temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public SetupViewModelTests()
        {
            Directory.CreateDirectory(SettingsDir);
            Directory.CreateDirectory(_temp);
            foreach (var name in new[] { "included_directories.ini", "excluded_directories.ini", "settings.ini" })
            {
                // xUnit builds a new instance for each test, so every test starts without settings
                // files; File.Delete does not throw when a file is missing.
                File.Delete(Path.Combine(SettingsDir, name));
            }
        }

        public void Dispose()
        {
            // Only the temporary folders are removed; the settings files stay until the next
            // constructor deletes them.
            Directory.Delete(_temp, true);
        }

        private string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(_temp, name)).FullName;
        }

        private static void Write(string name, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(SettingsDir, name), lines);
        }

        [Fact]
        public void ReadsTheThreeSettingsFiles()
        {
            string music = Folder("music"), work = Folder("work"), temp = Folder("temp");
            // The first three lines are flags and the rest are paths; the assertions show the
            // missing "gone" folder and the second music are both dropped.
            Write("included_directories.ini", "desktop", "chrome_favorites", "ie_favorites", music, Path.Combine(_temp, "gone"), music, work);
            Write("excluded_directories.ini", temp, Path.Combine(_temp, "gone"));
            Write("settings.ini", "Number_Of_Results = many", "Search_Bar_Width = 1024", "Search_Bar_Opacity = 0.5", "Search_Bar_Color = #102030", "Hot_Keys = Alt + F1");

            var vm = new SetupViewModel();

            // Only desktop, chrome_favorites and ie_favorites appear in the file, so only
            // ChkDesktop, ChkChrome and ChkIE are true.
            Assert.Equal(new[] { false, true, false, false, true, false, true }, new[] { vm.ChkLibraries, vm.ChkDesktop, vm.ChkStart, vm.ChkDownloads, vm.ChkChrome, vm.ChkFirefox, vm.ChkIE });
            Assert.Equal(new[] { music, work }, vm.IncludedDirectories);
            Assert.Equal(new[] { temp }, vm.ExcludedDirectories);
            // "many" does not parse, so the default of 10 stays.
            Assert.Equal(10, vm.NumberOfResults);
            Assert.Equal(1024, vm.WidthOfBar);
            Assert.Equal(0.5, vm.OpacityOfBar);
            // The spaces in "Alt + F1" are gone from the loaded value.
            Assert.Equal("Alt+F1", vm.HotKeyString);
            Assert.Equal("#102030", vm.ColorOfBar);
            // #102030 splits into hex 10, 20 and 30, which are 16, 32 and 48.
            Assert.Equal(new[] { 16, 32, 48 }, new[] { vm.RedValue, vm.GreenValue, vm.BlueValue });
        }

        [Fact]
        public void WithoutFilesTakesTheDefaults()
        {
            var vm = new SetupViewModel();

            // With no included file, the first four flags default to true and the three browser
            // flags to false.
            Assert.Equal(new[] { true, true, true, true, false, false, false }, new[] { vm.ChkLibraries, vm.ChkDesktop, vm.ChkStart, vm.ChkDownloads, vm.ChkChrome, vm.ChkFirefox, vm.ChkIE });
            Assert.Empty(vm.IncludedDirectories);
            Assert.Empty(vm.ExcludedDirectories);
            Assert.Equal(10, vm.NumberOfResults);
            Assert.Equal(800, vm.WidthOfBar);
            Assert.Equal(0.85, vm.OpacityOfBar);
            Assert.Equal("Control+Space", vm.HotKeyString);
            // These are the components of the default colour #395949: 57, 89 and 73.
            Assert.Equal(new[] { 0x39, 0x59, 0x49 }, new[] { vm.RedValue, vm.GreenValue, vm.BlueValue });
        }

        [Fact]
        public void AColourThatDoesNotParseKeepsTheDefault()
        {
            // The first is too short and the second has letters that are not hex, so both fall
            // back to the default.
            foreach (var colour in new[] { "#1234", "#ZZ5949" })
            {
                Write("settings.ini", "Search_Bar_Color = " + colour);

                var vm = new SetupViewModel();

                Assert.Equal("#395949", vm.ColorOfBar);
            }
        }

        [Fact]
        public void RemovesTheSelectedIncludedFolder()
        {
            string music = Folder("music"), work = Folder("work");
            Write("included_directories.ini", music, work);
            var vm = new SetupViewModel();

            vm.IncludedSelectedIndex = 0;
            vm.RemoveIncludedDirectory();

            Assert.Equal(new[] { work }, vm.IncludedDirectories);
        }

        [Fact]
        public void AComponentRebuildsTheColour()
        {
            var vm = new SetupViewModel();

            vm.GreenValue = 255;

            // 255 is written as FF in the green place, and red and blue keep 39 and 49.
            Assert.Equal("#39FF49", vm.ColorOfBar);
        }

        [Fact]
        public void SpellsAFolderAsOnDisk()
        {
            string onDisk = Folder("CamelCase");

            // The path is asked for in a different case, and the result must match the spelling
            // that the folder was created with.
            string spelled = DirectoryCapitalizationModel.GetProperDirectoryCapitalization(new DirectoryInfo(Path.Combine(_temp, "camelCASE")));

            Assert.Equal(onDisk, spelled);
        }
    }
}
