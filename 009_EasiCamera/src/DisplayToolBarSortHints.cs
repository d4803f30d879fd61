/*
 * Sort keys for display toolbar buttons, grouped by tens so that related buttons share a decade
 * (for example 21 to 23) and new buttons can fill the gaps.
 */
namespace EasiCamera
{
    public static class DisplayToolBarSortHints
    {
        public const int Menu = 1;

        public const int Minimize = 11;

        /// <summary>
        /// The 20s group holds three buttons, with LefImageView last at 23.
        /// </summary>
        public const int Return = 21;
        public const int ExitImageEnhance = 22;
        public const int LefImageView = 23;

        public const int En = 31;
        public const int RichScan = 32;
        public const int Login = 33;

        public const int Move = 41;

        public const int Annotate = 51;

        public const int Eraser = 61;

        public const int Undo = 71;

        public const int ScreenShot = 81;

        public const int TakePhoto = 91;
        public const int TimeLapsePhoto = 92;

        public const int ImageEnhance = 101;
        public const int AIMenu = 102;

        public const int Light = 121;
        public const int Medal = 122;

        /// <summary>
        /// Values 134 and 135 are unused, which leaves room in this group before ScreenProjection.
        /// </summary>
        public const int PictureSetting = 131;
        public const int Setting = 132;
        public const int PackUp = 133;
        public const int ScreenProjection = 136;

        /// <summary>
        /// ShowSidebar and HiddeSidebar sit in separate groups, 141 and 151.
        /// </summary>
        public const int ShowSidebar = 141; 
        public const int HiddeSidebar = 151;

        /// <summary>
        /// From here on the keys step by ten for each button instead of grouping.
        /// </summary>
        public const int ContrastView = 201;
        public const int InsertToEn = 211;
        public const int SaveImage = 221;
        public const int More = 231;
    }
}
