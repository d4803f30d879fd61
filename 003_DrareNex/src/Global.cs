namespace DrareNex
{
    public enum Authority
    {
        Normal,
        Admin
    }

    /// <summary>
    /// Member names are passed as text to Langer.ApplyLanguage, so renaming one changes the
    /// language key it looks up.
    /// </summary>
    public enum LanguageType
    {
        ar,
        cs,
        en,
        es,
        et,
        fi,
        fr,
        hr,
        it,
        ko,
        nl,
        pl,
        pt,
        ru,
        sk,
        sr,
        tr,
        uk,
        zhCHS,
        zhCHT,
    }

    public enum PathType
    {
        Nothing,
        Package,
        Difference,
    }

    public enum StartType
    {
        AutoStart,
        UserStart,
    }

    public enum UpdateType
    {
        /// <summary>
        /// 没有更新
        /// </summary>
        NoUpdate,

        /// <summary>
        /// 强制更新
        /// </summary>
        ForceUpdate,

        /// <summary>
        /// 有更新
        /// </summary>
        CanUpdate,
    }

    /// <summary>
    /// Each value selects a layout in UpdateInfoWindow.WindowType. A new value needs a case there,
    /// or the window keeps its previous layout.
    /// </summary>
    public enum UpdateWindowType
    {
        /// <summary>
        /// 已经是最新版本
        /// </summary>
        IsNewest,

        /// <summary>
        /// 正在查询更新或下载
        /// </summary>
        BeingUpdate,

        /// <summary>
        /// 更新完成
        /// </summary>
        UpdateComplete,

        /// <summary>
        /// 更新失败
        /// </summary>
        UpdateFailed,

        /// <summary>
        /// 部分完成
        /// </summary>
        PartialComplete,
    }
}
