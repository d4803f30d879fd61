namespace DrareNex
{
    /// <summary>
    /// What the update library reports for an available update.
    /// </summary>
    public struct UpdateData
    {
        public UpdateData(UpdateType type, UpdatePackage updatePackage, string version)
        {
            Type = type;
            UpdatePackage = updatePackage;
            Version = version;
        }

        public UpdateType Type { get; }

        public UpdatePackage? UpdatePackage { get; }

        /// <summary>
        /// The new version, the message the library returns with the update.
        /// </summary>
        public string Version { get; }
    }

    /// <summary>
    /// A downloaded package: a folder for a delta update, an installer for a full one.
    /// </summary>
    public struct UpdatePackage
    {
        public UpdatePackage(string path, PathType pathType)
        {
            Path = path;
            PathType = pathType;
        }

        public string Path { get; }

        public PathType PathType { get; }
    }
}
