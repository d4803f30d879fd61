/*
 * Builds and exposes the application's folder layout and prepares it for use at startup. The
 * constructor derives every path once, from the startup directory, the roaming application-data
 * and personal folders, and a chosen fixed drive. Most folder getters pass their stored path
 * through EnsureDirectoryExisting, so a folder is created the first time it is read rather than
 * when it is assigned. The constructor also creates today's photo folder, passes the MAC-to-name
 * file path to NameObtainer.Read, and starts a background task that deletes temp folders left by
 * earlier runs.
 */
using Sytazo.IO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace EasiCamera
{
    public class AppPath
    {
        public string ApplicationStartupPath { get; private set; }
        /// <summary>
        /// Data folder that under application data folder
        /// </summary>
        private string _applicationDataFolder;
        /// <summary>
        /// Every read checks the disk and creates the folder if it is missing; if creation fails
        /// with an IOException, it is logged and the path is still returned.
        /// </summary>
        public string ApplicationDataFolder {
            get { return EnsureDirectoryExisting( _applicationDataFolder); }
            private set { _applicationDataFolder = value; }
        }
        private string _extensionsFolder;
        public string ExtensionsFolder
        {
            get { return EnsureDirectoryExisting( _extensionsFolder); }
            private set { _extensionsFolder = value; }
        }
        private string _dataFolder;
        public string DataFolder {
            get { return EnsureDirectoryExisting( _dataFolder); }
            private set { _dataFolder = value; }
        }
        private string _tempFolder;
        public string TempFolder
        {
            get { return EnsureDirectoryExisting(_tempFolder); }
            private set { _tempFolder = value; }
        }
        private string _configurationFolder;
        public string ConfigurationFolder
        {
            get { return EnsureDirectoryExisting(_configurationFolder); }
            private set { _configurationFolder = value; }
        }

        private string _cultureFolder;
        public string CultureFolder
        {
            get { return EnsureDirectoryExisting(_cultureFolder); }
            private set { _cultureFolder = value; }
        }

        private string _applicationUserDataFolder;
        public string ApplicationUserDataFolder
        {
            get { return EnsureDirectoryExisting(_applicationUserDataFolder); }
            private set { _applicationUserDataFolder = value; }
        }

        private string _userAccountFolder;
        public string UserAccountFolder
        {
            get { return EnsureDirectoryExisting(_userAccountFolder); }
            private set { _userAccountFolder = value; }
        }

        private string _photoesFolder;
        public string ParentPhotoesFolder
        {
            get { return EnsureDirectoryExisting(_photoesFolder); }
            private set { _photoesFolder = value; }
        }

        private string _appdataDependencyFolder;
        public string AppdataDependencyFolder
        {
            get { return EnsureDirectoryExisting(_appdataDependencyFolder); }
            private set { _appdataDependencyFolder = value; }
        }

        /// <summary>
        /// Unlike the folder properties, this file path is returned as stored, with no existence
        /// check or creation.
        /// </summary>
        public string MacNamePairFile
        {
            get;
            private set;
        }

        /// <summary>
        /// Get-only, so it is fixed in the constructor; it names the folder for the day the
        /// instance was created, even if the application runs past midnight.
        /// </summary>
        public string CurrentPhotoSaveFolder { get; }

        /// <summary>
        /// Deletes every sibling of the current temp folder under the shared parent "Temp"
        /// directory, then loose files in that parent. Paths are compared as lower-cased full
        /// paths, so "...\Temp\A" and "...\temp\a" count as the same folder and the current one is
        /// kept. Any exception not handled inside ClearDirectory stops the rest of the sweep and is
        /// only logged.
        /// </summary>
        internal void ClearTempDirectories()
        {
            try
            {
                string currentTempfolder = Path.GetFullPath(TempFolder).ToLower(CultureInfo.InvariantCulture);
                string parentTempFolder = Directory.GetParent(currentTempfolder).FullName;
                var directories =
                    Directory.EnumerateDirectories(parentTempFolder).Where(
                        x => Path.GetFullPath(x).ToLower(CultureInfo.InvariantCulture) != currentTempfolder).ToArray();
                foreach (var item in directories)
                {
                    ClearDirectory(item);
                }
                foreach (var file in Directory.GetFiles(parentTempFolder))
                {
                    // Resetting attributes to Normal first lets read-only files be deleted.
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        /// <summary>
        /// Order matters: ApplicationDataFolder must be set before CreateTempDirectory, which
        /// throws while its backing field is null, and ParentPhotoesFolder must be set before
        /// MacNamePairFile is derived from it.
        /// </summary>
        public AppPath(string prodectFamily, string productName)
        {
            ApplicationStartupPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            var appHome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), prodectFamily);
            ApplicationDataFolder = Path.Combine(appHome, productName);
            ApplicationUserDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), productName);
            AppdataDependencyFolder = Path.Combine(ApplicationDataFolder, "Dependencies");
            CultureFolder = Path.Combine(ApplicationStartupPath, "CultureResource");
            ExtensionsFolder = Path.Combine(ApplicationStartupPath, "Extensions");
            // The temp path is only computed here; the folder itself is created the first time
            // TempFolder is read.
            TempFolder = CreateTempDirectory();
            DataFolder = Path.Combine(ApplicationDataFolder, "Data");
            ConfigurationFolder = Path.Combine(ApplicationDataFolder, "Configurations");
            //App用户数据文件夹放在 AppData\Roaming 目录下面做隐藏
            UserAccountFolder = Path.Combine(appHome, "Users");
            // The photo root sits on a drive picked by GetPhotoDrive, not under the user profile.
            ParentPhotoesFolder = Path.Combine(GetPhotoDrive(), "EasiCameraPhoto");
            MacNamePairFile = Path.Combine(ParentPhotoesFolder, "MacToName.txt");
            NameObtainer.Read(MacNamePairFile);

            // The "yyyy-MM-dd" pattern gives one photo folder per calendar day. It is created
            // immediately, because this property is not routed through EnsureDirectoryExisting.
            CurrentPhotoSaveFolder = Path.Combine(ParentPhotoesFolder, DateTime.Now.ToString("yyyy-MM-dd"));
            EnsureDirectoryExisting(CurrentPhotoSaveFolder);
            // The cleanup runs on a background task so the constructor does not wait for
            // deletions. That task reads TempFolder, which creates the current temp folder before
            // its siblings are removed.
            Task.Factory.StartNew(ClearTempDirectories);
        }

        /// <summary>
        /// Only IOException is caught, so other exceptions thrown by Directory.CreateDirectory
        /// reach the caller.
        /// </summary>
        private static string EnsureDirectoryExisting(string directory)
        {
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (IOException e)
                {
                    Log.Warn(e);
                }
            }

            return directory;
        }

        /// <summary>
        /// Walks the tree depth-first with an explicit stack instead of recursion. It deletes each
        /// file individually, logging and skipping any that fail, then removes the whole tree with
        /// a recursive Directory.Delete. Exceptions from GetFiles or GetDirectories are not caught
        /// here and propagate to the caller.
        /// </summary>
        private static void ClearDirectory(string directory)
        {
            var directoryStack = new Stack<string>();
            directoryStack.Push(directory);
            while (directoryStack.Any())
            {
                string current = directoryStack.Pop();
                foreach (var file in Directory.GetFiles(current))
                {
                    try
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                    }
                   
                }
                foreach (var subDirectory in Directory.GetDirectories(current))
                {
                    directoryStack.Push(subDirectory);
                }
            }

            try
            {
                Directory.Delete(directory, true);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }


        /// <summary>
        /// Names the folder after the current time down to seven fractional-second digits under
        /// ApplicationDataFolder\Temp. If that folder already exists, a new GUID string is appended
        /// directly to the name.
        /// </summary>
        private string CreateTempDirectory()
        {
            if (_applicationDataFolder == null)
                throw new NotSupportedException("需要先设置 ApplicationDataFolder 属性");
            var tempDirectory = Path.Combine(ApplicationDataFolder, "Temp", DateTime.Now.ToString("yy.MM.dd,HH-mm-ss,fffffff"));

            if (Directory.Exists(tempDirectory))
                tempDirectory += Guid.NewGuid().ToString();

            return tempDirectory;
        }

        /// <summary>
        /// Considers fixed drives only. With one fixed drive that drive is used; with two or more,
        /// the second in enumeration order is used, for example D:\ when the fixed drives are C:\
        /// and D:\.
        /// </summary>
        private string GetPhotoDrive() {
            var drivers = DriveInfo.GetDrives().Where(x=>x.DriveType==DriveType.Fixed).ToArray();
            if (drivers.Count() <= 1)//考虑到多台无盘的网关电脑
            {
                return drivers[0].Name;
            }
            //对于双硬盘及多硬盘的电脑，默认将激活到第二个硬盘
            return drivers[1].Name;
        }
    }
}
