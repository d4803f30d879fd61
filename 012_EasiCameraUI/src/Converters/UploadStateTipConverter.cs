/*
 * Builds a localized upload tooltip for a multi-binding from four values: upload state, total
 * size, finished size and error code. A language key is chosen by state, and sizes or the error
 * code are passed as format arguments. An empty string comes back whenever the inputs don't match
 * or the state has no case in the switch.
 */
using System;
using System.Windows.Data;
using Sytazo.Windows;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI.Converters
{
    public class UploadStateTipConverter : IMultiValueConverter  
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values must arrive in binding order: state, total size, finished size, error code.
            if(values.Length ==  4)
            {
                // A value of any other type would make the casts below throw, so that case falls
                // through to the empty string instead.
                if(values[0] is UploadState && values[1] is int && values[2] is int && values[3] is int)
                {
                    var state = (UploadState)values[0];
                    var totalSize = (int)values[1];
                    var finishedSize = (int)values[2];
                    var errCode = (int)values[3];
                    switch(state)
                    {

                        case UploadState.NotStarting:
                            return Lang.Get("Lang.FileExplorer.StartFileUpload"); 
                        case UploadState.Uploading:
                            // Finished size is the first format argument and total size is the
                            // second, e.g. 30 then 100.
                            return Lang.Get("Lang.FileExplorer.FileUploading", finishedSize, totalSize); 
                        case UploadState.UploadSuccess:
                            return Lang.Get("Lang.FileExplorer.FileUploadSuccess");
                        case UploadState.UploadFailed:
                            return Lang.Get("Lang.FileExplorer.FileUploadFailed", errCode); 

                    }
                }
            }

            // Reached for a wrong count, wrong types or an unlisted state, so the tooltip shows
            // nothing.
            return string.Empty;
           
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
