/*
 * Deletes .grf files older than two days from the top level of the data folder. This runs on a
 * background task when the app raises Ready or CleanResource is called. Any error is logged as a
 * warning, and the first failure stops the remaining deletions.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Ink;
using Sytazo.IO;
using EasiCamera.Annotations;
using EasiCamera.Control.Elements_;
using EasiCamera.Util;
using System.IO;

namespace EasiCamera.Business {
    public class FileService : IFileService {
        public FileService() {
            EC.App.Ready += (sender, arg) => CleanResource();
        }

        public void CleanResource() {
            Task.Factory.StartNew(DeleteOvertimeGraphFiles);
        }

        private void DeleteOvertimeGraphFiles() {
            try {
                var fileNames = Directory.GetFiles(EC.Path.DataFolder, "*.grf", SearchOption.TopDirectoryOnly);
                foreach (var file in fileNames) {
                    // Age is measured from the local creation time. A file created 50 hours ago
                    // has TotalDays of about 2.08 and is deleted.
                    if (DateTime.Now.Subtract(File.GetCreationTime(file)).TotalDays > 2) {
                        File.Delete(file);
                    }
                }
            } catch (Exception ex) {
                Log.Warn("Delete graph files error.", ex);
            }
        }
    }
}
