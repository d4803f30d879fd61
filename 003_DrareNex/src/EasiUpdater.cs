/*
 * Runs one update of the application described by AppInfo through a native update service wrapped
 * by UpdaterHelper. Update initializes the service once and asks it for an update. It then raises
 * UpdateRequest unless the process already has Admin authority, and calls PrepareUpdate. For a
 * delta package started outside the per-user AppData folder, PrepareUpdate copies the updater
 * there, relaunches it elevated and exits. The AppData copy applies a delta by swapping the
 * install directory with the new one, while a full package starts an installer and exits. Failures
 * raise UpdateFinished, which sets _updateFailed for Update to check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Linq;

namespace DrareNex
{
    public class EasiUpdater
    {
        #region 字段

        /// <summary>
        /// 进度分几大阶段来汇报
        /// </summary>
        private const double TotalSteps = 10.0;
        /// <summary>
        /// Set by each Update call; PrepareUpdate rewrites it to UserStart with Admin before
        /// serializing it into the relaunch arguments.
        /// </summary>
        private StartArgs _startArgs;
        private AppInfo _appInfo;
        /// <summary>
        /// Native handles from UpdaterHelper; EnsureInitialized treats both being non-zero as
        /// already initialized and skips all setup.
        /// </summary>
        private IntPtr _info;
        private IntPtr _context;
        /// <summary>
        /// Set only by OnUpdateFinished when the type is UpdateFailed; Update clears it right
        /// before PrepareUpdate and reads it afterwards, because PrepareUpdate reports failure
        /// through the event instead of a return value.
        /// </summary>
        private bool _updateFailed;

        #endregion

        #region 事件

        /// <summary>
        /// Raised by NeedUpdate when the start arguments do not carry Admin authority.
        /// </summary>
        public event EventHandler<UpdateEventArgs> UpdateRequest;
        /// <summary>
        /// Carries Progress as a fraction of TotalSteps rounded to four decimals, e.g. step 5 gives
        /// 0.5.
        /// </summary>
        public event EventHandler<UpdateEventArgs> Updating;
        /// <summary>
        /// Raised with IsNewest when no update exists, with UpdateFailed on any failure, and with
        /// UpdateComplete plus the app name and IsDeltaUpdate true after a delta update.
        /// </summary>
        public event EventHandler<UpdateEventArgs> UpdateFinished; 

        #endregion

        #region methods

        /// <summary>
        /// The order is required: initialization must come before CheckUpdate because the check
        /// uses _context and _info, and PrepareUpdate must run before applying because it may end
        /// the process to relaunch from AppData.
        /// </summary>
        public void Update(StartArgs startArgs)
        {
            //起一次初始化
            EnsureInitialized();

            _startArgs = startArgs;

            //有没有更新检测
            var updateData = CheckUpdate(); 
            // Null means the service reported no update; CheckUpdate has already raised
            // UpdateFinished with IsNewest.
            if (updateData == null)
            {
                Logger.LogOut(@"检测更新：无。");
                return;
            }

            // 是否请求权限
            NeedUpdate();

            // 升级预处理
            _updateFailed = false;
            // On the delta path outside AppData this call does not return, since it ends the
            // process after launching the elevated updater.
            PrepareUpdate(updateData.Value);
            if (_updateFailed)
                return;

            var package = updateData.Value.UpdatePackage;
            if (package == null)
                return;
            // Any path type other than Difference is treated as a full installer package.
            if (package.Value.PathType == PathType.Difference)   //差分升级
            {
                // 差分更新
                DoDeltaUpdate(package.Value.Path, updateData.Value.Version);  // 如果需要请求权限已经被处理掉了
            }
            else
            {
                //全量升级
                DoExeUpdate(package.Value.Path);  // 如果需要请求权限已经被处理掉了
            }
        }

        /// <summary>
        /// 某些注销场景
        /// </summary>
        /// <returns></returns>
        public bool Dispose()
        {
            // True only when the native uninitialize call returns 0; the stored handles are left
            // as they are.
            int uninitRes = UpdaterHelper.UnInitialize();
            return uninitRes == 0;
        }

        #endregion

        #region help methods

        /// <summary>
        /// 初始化升级服务
        /// </summary>
        private void EnsureInitialized()
        {
            // Both handles must be set; if only one is, the whole setup runs again and both are
            // recreated.
            if (_context != IntPtr.Zero && _info != IntPtr.Zero)
                return;

            // AppInfo is created once and supplies the key, name, version and install path written
            // into the update info below.
            if (_appInfo == null)
                _appInfo = new AppInfo();
            
            // 可能存在老程序升级、迁移升级等情况，存在依赖项部署不全的情况。
            // 检查 AppData 下依赖项文件是否能够使用，尝试修复一下（如果缺少）。
            if (IsFromAppData())
                TryToEnsureDependencies();

            //声明升级环境
            UpdaterHelper.Initialize();
            // 设置初始化上下文
            _context = UpdaterHelper.CreateContext(_appInfo.Key);
            // 创建升级信息
            _info = UpdaterHelper.CreateUpdateInfo();
            // 填充必要
            UpdaterHelper.SetAppName(_info, _appInfo.Name);
            UpdaterHelper.SetAppKey(_info, _appInfo.Key);
            // The version is passed in its string form.
            UpdaterHelper.SetAppVersion(_info, _appInfo.Version.ToString());
            UpdaterHelper.SetUpdateType(_info, 1);
            // 平台暂定 Windows
            UpdaterHelper.SetPlatform(_info, @"Windows");
            // 安装目录
            UpdaterHelper.SetDirectory(_info, _appInfo.Path);  //这个路径是 安装路径

            Logger.LogOut(@"升级服务初始化。");
        }

        /// <summary>
        /// 尝试在缺少依赖的情况下部署依赖项。
        /// </summary>
        private void TryToEnsureDependencies()
        {
            // 在启动程序位置存在依赖文件，目标位置没有，则从启动位置复制依赖文件到目标位置。
            try
            {
                // A dependency is copied from the install folder into UpdateFolderPath only when
                // it exists in the source and is missing from the target, so existing copies are
                // never replaced.
                foreach (string d in Dependencies)
                {
                    var src = Path.Combine(_appInfo.Path, d);
                    var dst = Path.Combine(UpdateFolderPath, d);
                    if (File.Exists(src) && (!File.Exists(dst)))
                    {
                        Logger.LogOut($@"缺少依赖项：{src}");
                        File.Copy(src, dst, true);
                        Logger.LogOut($@"部署依赖项：{src}");
                    }
                }
            }

            // 问题只记录日志
            catch (Exception e)
            {
                // An exception stops the loop at the failing file and is only logged;
                // initialization goes on regardless.
                Logger.LogOut($@"部署依赖项遇到问题：{e.Message}");
            }
        }

        /// <summary>
        /// 1.有没有更新
        /// </summary>
        /// <returns></returns>
        private UpdateData? CheckUpdate()
        {
            // 更新路径，255个字符的缓冲区
            StringBuilder urlBuffer = new StringBuilder(255);
            // 更新信息，255个字符的缓冲区
            StringBuilder messageBuffer = new StringBuilder(255);

            // 更新路径类型，完整升级包 或 升级差分包
            int pathType = 0;
            // The native call fills the two 255-character buffers and writes the package kind into
            // pathType by reference; its return value is cast to UpdateType.
            var type = (UpdateType)UpdaterHelper.CheckUpdateInfo(_context, _info, urlBuffer, ref pathType, messageBuffer);
            var pType = (PathType)pathType;

            // 无需升级
            if (type == UpdateType.NoUpdate)
            {
                // 处理 提前退出 提前升级
                OnUpdateFinished(UpdateWindowType.IsNewest);
                return null;  //可为空的结构体，说明不需要更新
            }
            return new UpdateData(type, new UpdatePackage(urlBuffer.ToString(), pType), messageBuffer.ToString());   // url 带有了包名
        }

        /// <summary>
        /// 检测是否需要通知升级程序
        /// </summary>
        private void NeedUpdate()
        {
            // Admin is what PrepareUpdate puts into the arguments of the relaunched updater, so
            // the elevated copy skips the request.
            if (_startArgs.Authority == Authority.Admin)   //升级程序带有 参数二 作为启动标签
            {
                Logger.LogOut(@"已经是管理员权限。");
                return;
            }
            OnUpdateRequest();
        }

        /// <summary>
        /// 升级预备
        /// </summary>
        /// <param name="updateData"></param>
        private void PrepareUpdate(UpdateData updateData)
        {
            // 已经从 AppData 目录启动则不做操作。
            if (IsFromAppData())
            {
                // A process started from the AppData copy was launched by an earlier
                // PrepareUpdate, which already copied the updater files, so it goes straight on to
                // applying the update.
                Logger.LogOut(@"准备更新：直接返回。");
                return;
            }

            // 美化日志显示
            // 一个逻辑的分割线
            Logger.LogOut(@"");  //空行
            Logger.LogOut(@"");
            Logger.LogOut(@"---------------开始升级---------------");
            Logger.LogOut($@"{_appInfo.Name} From {_appInfo.Version} To {updateData.Version}");
            Logger.LogOut(@"--------------------------------------");

            // 下载完成应当先升级自身，再完成升级
            var package = updateData.UpdatePackage;
            // Every early exit here reports UpdateFailed, which sets _updateFailed so Update stops
            // after this call returns.
            if (package == null)//可为空的结构体
            {
                Logger.LogOut(@"升级包中无数据。");
                OnUpdateFinished(UpdateWindowType.UpdateFailed);
                return;
            }
            // Full packages need no preparation: the method returns and Update starts the
            // installer.
            if (package.Value.PathType == PathType.Difference)  //差分升级
            {
                Logger.LogOut(@"准备差分升级。");
                // For a delta update the package path names a directory that later replaces the
                // install folder.
                if (!Directory.Exists(package.Value.Path))   //差分升级的文件夹是否存在?
                {
                    Logger.LogOut(@"升级程序包丢失。");
                    OnUpdateFinished(UpdateWindowType.UpdateFailed);
                    return;
                }

                // 首先复制升级程序自身到用户文件夹 _appData 下
                try
                {
                    if (updateData.UpdatePackage != null)
                        CopyUpdateFiles(updateData.UpdatePackage.Value.Path);
                }
                catch (Exception e)
                {
                    Logger.LogOut($@"准备升级程序（配置）时遇到问题：{e.Message}");
                    OnUpdateFinished(UpdateWindowType.UpdateFailed);
                    return;
                }

                // 定位升级程序位置
                var filePath = Path.Combine(UpdateFolderPath, @"Update_Cam2.exe");
                // CopyUpdateFiles only logs missing source files, so the executable's presence is
                // checked separately before launching.
                if (!File.Exists(filePath))
                {
                    Logger.LogOut($@"文件丢失：{@"Update_Cam2.exe"}");
                    OnUpdateFinished(UpdateWindowType.UpdateFailed);
                    return;
                }

                // Update_Cam2.exe 重启参数 一切都是准备好的
                //  参数一
                _startArgs.StartType = StartType.UserStart;
                // 参数二
                _startArgs.Authority = Authority.Admin;      

                //开启升级程序
                try
                {
                    // The arguments come from StartArgs.ToString, e.g. "UserStart;zhCHS;Admin",
                    // which the relaunched process parses back by position so that its Authority
                    // becomes Admin.
                    var app = new Process();
                    app.StartInfo.WorkingDirectory = UpdateFolderPath;
                    app.StartInfo.FileName = filePath;
                    app.StartInfo.Arguments = _startArgs.ToString();

                    // WindowsXP 环境下不支持 Verb 需要判断 WindowsXP 环境
                    if (!Extension.IsWindowsXp)
                        app.StartInfo.Verb = @"runas";

                    // 退出升级程序前移除订阅关系（清理工作）
                    App.Reset();

                    //启动升级程序  升级主控   UpdateFolderPath
                    app.Start();
                }
                catch (Exception e)
                {
                    // Whether or not the launch succeeded, the process exits with code 1 right
                    // after this, so this instance never applies the delta itself.
                    Logger.WriteLog(@"管理员权限启动升级程序错误：", e);
                }

                // 独立运行 退出当前应用程序
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// 差分升级
        /// </summary>
        private void DoDeltaUpdate(string newAppPath, string newVersion)
        {
            // Progress values are steps out of TotalSteps, so this reports 0.2 and step 9 reports
            // 0.9; the value 1.0 is never reported.
            ReportProgress(2);

            //_appData相关的文件夹是否存在
            string appDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"EasiUpdate", _appInfo.Name);
            // This directory is built the same way as UpdateFolderPath, so it is the folder
            // CopyUpdateFiles filled.
            if (!Directory.Exists(appDataDir))
            {
                OnUpdateFailed($@"目录丢失：{appDataDir}");
                return;
            }

            // The next script runs from the install folder while it still holds the old version.
            ReportProgress(3);
            // 执行升级前处理脚本
            UpdaterHelper.RunUpdateBat(Path.Combine(_appInfo.Path, @"BeforeUpdate.bat"));  //这个参数里有路径
            ReportProgress(4);

            // 停止运行中的进程
            _appInfo.StopProcess();

            // The application's processes were stopped just before this, so the install directory
            // can be moved.
            ReportProgress(5);
            // 将旧文件夹改名为备份文件夹，将新文件夹改名为旧文件夹
            try
            {
                Logger.LogOut(@"准备重命名文件夹。");

                var oldName = _appInfo.Path;
                var newName = newAppPath;

                Logger.LogOut($@"旧文件夹：{oldName}");
                Logger.LogOut($@"新文件夹：{newName}");

                // The backup goes into a sibling folder with a version subfolder, e.g. install
                // path C:\Tools\App at version 2.1 gives C:\Tools\App_Backup\2.1, whose parent
                // C:\Tools\App_Backup is created first.
                var backupName = $@"{_appInfo.Path}_Backup\{_appInfo.Version}";
                var backupParent = Path.GetDirectoryName(backupName);
                Logger.LogOut($@"备份文件夹：{backupName}");

                if (backupParent != null && !Directory.Exists(backupParent))
                    Directory.CreateDirectory(backupParent);

                // 若备份文件夹存在则删除
                if (Directory.Exists(backupName))
                    Directory.Delete(backupName, true);

                // After this move the install path does not exist until the next move puts the new
                // directory there.
                Directory.Move(oldName, backupName);   //注意:有两个地方需要处理文件夹，一个是 AppData，一个是安装路径

                try
                {
                    Directory.Move(newName, oldName);
                }
                catch
                {
                    // If moving the new directory in failed and the install path is still absent,
                    // the backup is moved back so the old version stays in place; the rethrow then
                    // reaches the outer handler, which reports failure and returns.
                    if (!Directory.Exists(oldName) && Directory.Exists(backupName))
                        Directory.Move(backupName, oldName);
                    throw;
                }

                Logger.LogOut(@"完成文件夹重命名。");
            }
            catch (Exception e)
            {
                OnUpdateFailed($@"重命名文件夹失败：{e.Message}");
                return;
            }

            // 升级注册表相关信息
            ReportProgress(6);
            try
            {
                Logger.LogOut(@"准备修改注册表。");
                // The registry entries are updated with the app name and the new version.
                UpdaterHelper.UpdateRegistry(_appInfo.Name, newVersion, @"Velsatec");
            }
            catch (Exception e)
            {
                // A registry failure raises UpdateFinished with UpdateFailed but does not return,
                // so the after-script, backup removal and the final UpdateComplete event still
                // follow.
                OnUpdateFailed($@"修改注册表失败：{e.Message}");
            }

            // 执行升级后处理脚本
            ReportProgress(7);
            // This runs the after-update script from the install path, which now holds the new
            // version's files.
            UpdaterHelper.RunUpdateBat(Path.Combine(_appInfo.Path, @"AfterUpdate.bat"));
            ReportProgress(8);

            Logger.LogOut(@"升级完成，准备删除备份文件。");

            // 删除备份文件
            try
            {
                // This deletes the whole backup parent folder, including backups of every version
                // kept there.
                Directory.Delete($@"{_appInfo.Path}_Backup", true);
                Logger.LogOut(@"成功删除备份文件。");
            }
            catch (Exception e)
            {
                // A failed cleanup is only logged and does not count as a failed update.
                Logger.LogOut($@"删除备份文件时遇到问题：{e.Message}");
            }

            ReportProgress(9);
            Logger.LogOut(@"升级成功。");
            OnUpdateFinished(UpdateWindowType.UpdateComplete, _appInfo.Name, true);   // 升级成完成 并且又是差分升级
        }

        /// <summary>
        /// 全量升级
        /// </summary>
        /// <param name="exePath"></param>
        private void DoExeUpdate(string exePath)
        {
            Logger.LogOut(@"准备整包升级。");
            // 启动新的安装包启动进程
            try
            {
                // Any exception from path handling or from starting the process is caught below
                // and reported as UpdateFailed.
                string workDir = Path.GetDirectoryName(exePath);
                if (!string.IsNullOrEmpty(exePath) && File.Exists(exePath))
                {
                    var app = new Process();
                    if (workDir != null)
                        app.StartInfo.WorkingDirectory = workDir;   // 如果有独立安装包，得设置工作目录到独立包运行的目录否则存在无法启动安装包问题
                    app.StartInfo.FileName = exePath;
                    // Once the installer has started, the app's processes are stopped and this
                    // process exits with code 1, so nothing after this branch runs on success.
                    app.Start();

                    Logger.LogOut(@"成功启动整包升级。");

                    // 结束进程
                    _appInfo.StopProcess();
                    Logger.LogOut(@"结束相关进程。");

                    // 结束进程
                    Environment.Exit(1);
                }
                else
                {
                    Logger.LogOut($@"未能找到安装包：{exePath}");
                    // An empty or missing installer path reports failure without starting
                    // anything.
                    OnUpdateFinished(UpdateWindowType.UpdateFailed);
                }
            }
            catch (Exception exe)
            {
                Logger.LogOut($@"整包升级过程中遇到问题：{exe.Message}");
                OnUpdateFinished(UpdateWindowType.UpdateFailed);
            }
        }

        private void OnUpdateFailed(string message)
        {
            Logger.LogOut(message);
            OnUpdateFinished(UpdateWindowType.UpdateFailed);
        }

        private void ReportProgress(double step)
        {
            OnUpdating(step / TotalSteps);
        }

        /// <summary>
        /// 复制新版本升级工具到升级目录下（_appData下）
        /// </summary>
        /// <param name="newAppPath"></param>
        private void CopyUpdateFiles(string newAppPath)
        {
            // The target folder is deleted with all its contents and recreated, so only the listed
            // update files remain afterwards; any I/O exception propagates to PrepareUpdate, which
            // reports failure.
            string target = UpdateFolderPath;
            //首先清空文件夹
            if (Directory.Exists(target))
            {
                Logger.LogOut($@"开始清理文件夹：{target}");
                Directory.Delete(target, true);
                Logger.LogOut($@"文件夹清理完毕：{target}");
            }
            Logger.LogOut($@"准备创建文件夹：{target}");
            Directory.CreateDirectory(target);
            Logger.LogOut($@"成功创建文件夹：{target}");
            // Each listed file missing from the package is logged and skipped rather than failing
            // the copy.
            foreach (string file in UpdateFiles)
            {
                string sourceFileName = Path.Combine(newAppPath, file);
                string targetFileName = Path.Combine(UpdateFolderPath, file);
                if (File.Exists(sourceFileName))
                    File.Copy(sourceFileName, targetFileName, true);
                else
                    Logger.LogOut($@"文件不存在：{sourceFileName}");
            }
        }

        /// <summary>
        /// 当前启动程序是不是在 AppData
        /// </summary>
        /// <returns></returns>
        private bool IsFromAppData()
        {
            try
            {
                // 目标文件夹
                string target = Path.Combine(UpdateFolderPath, @"Update_Cam2.exe");
                string current = AppDomain.CurrentDomain.BaseDirectory;
                // A case-sensitive substring test: the base directory normally ends with a
                // separator, so running from the AppData folder makes it a prefix of the updater
                // executable path there.
                return target.Contains(current);
            }
            catch (Exception)
            {
                // Any failure, such as one while resolving the folder paths, counts as not running
                // from AppData.
                return false;
            }
        }

        /// <summary>
        /// 升级文件集
        /// </summary>
        private IEnumerable<string> UpdateFiles => new List<string>()
        {
            @"Update_Cam2.exe",
            @"LibEasiUpdate.dll",
            @"BeforeUpdate.bat",
            @"AfterUpdate.bat",
            @"UpdateConfig.xml",
        };

        /// <summary>
        /// 依赖项集
        /// </summary>
        private IEnumerable<string> Dependencies => new List<string>()
        {
            @"msvcp120.dll",
            @"msvcr120.dll",
        };

        #endregion

        #region Running update logger
        /// <summary>
        /// 是否更新请求
        /// </summary>
        private void OnUpdateRequest()
        {
            UpdateRequest?.Invoke(this, new UpdateEventArgs());
        }

        /// <summary>
        /// 更新中 指示时间进度
        /// </summary>
        private void OnUpdating(double progress = 0)
        {
            // Rounding keeps four decimals, e.g. a progress of 1/3 becomes 0.3333.
            UpdateEventArgs args = new UpdateEventArgs
            {
                Progress = Math.Round(progress, 4)
            };
            Updating?.Invoke(this, args);
        }

        /// <summary>
        /// 更新结束
        /// </summary>
        private void OnUpdateFinished(UpdateWindowType type, string appName = null, bool isDeltaUpdate = false)
        {
            // This flag is how failures inside PrepareUpdate reach Update, since that method
            // returns nothing.
            if (type == UpdateWindowType.UpdateFailed)
                _updateFailed = true;
            UpdateFinished?.Invoke(this, new UpdateEventArgs()
            { Type = type, IsDeltaUpdate = isDeltaUpdate, AppName = appName });
        }

        #endregion

        #region property url

        /// <summary>
        /// 升级程序所在目录（AppData 下）
        /// </summary>
        private string UpdateFolderPath => Path.Combine(AppDataPath, @"EasiUpdate", _appInfo.Name);

        /// <summary>
        /// AppData 
        /// </summary>
        private string AppDataPath => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

       
        #endregion
    }
}
