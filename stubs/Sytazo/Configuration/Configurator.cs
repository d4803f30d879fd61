// Stand-in for the maker's Sytazo.Configuration.Configurator: settings kept as elements of an XML file.
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Sytazo.Configuration
{
    public class Configurator
    {
        private readonly string _path;
        private readonly XDocument _document;

        /// <summary>
        /// Reads the file when it exists; <paramref name="createIfMissing"/> writes an empty one
        /// otherwise. <paramref name="section"/> names the root element ("Configuration" when null).
        /// </summary>
        public Configurator(string path, string section, bool createIfMissing)
        {
            _path = path;
            _document = File.Exists(path)
                ? XDocument.Load(path)
                : new XDocument(new XElement(section ?? "Configuration"));
            if (!File.Exists(path) && createIfMissing)
            {
                Save();
            }
        }

        /// <summary>
        /// When true, every Set writes the file.
        /// </summary>
        public bool IsAutoSave { get; set; }

        public string Get(string key, string defaultValue)
        {
            return _document.Root.Element(key)?.Value ?? defaultValue;
        }

        public string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public bool GetBoolean(string key, bool defaultValue)
        {
            return bool.TryParse(Get(key, null), out var value) ? value : defaultValue;
        }

        public int GetInt32(string key, int defaultValue)
        {
            return int.TryParse(Get(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public double GetDouble(string key, double defaultValue)
        {
            return double.TryParse(Get(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public void SetString(string key, string value)
        {
            _document.Root.SetElementValue(key, value ?? string.Empty);
            if (IsAutoSave)
            {
                Save();
            }
        }

        public void SetBoolean(string key, bool value)
        {
            SetString(key, value.ToString());
        }

        public void SetInt32(string key, int value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetDouble(string key, double value)
        {
            SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            _document.Save(_path);
        }
    }
}
