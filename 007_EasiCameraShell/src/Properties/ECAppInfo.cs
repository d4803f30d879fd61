/*
 * Supplies fixed application metadata plus a version read from the entry assembly's file-version
 * attribute. The assembly is looked up on first use and cached, and the version is computed once
 * through Lazy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Sytazo;

namespace EasiCamera.Shell.Properties
{
    internal class ECAppInfo : IAppInfo
    {
        private readonly Lazy<string> _version;
        private Assembly _assembly;

        public ECAppInfo()
        {
            _version = new Lazy<string>(() => GetEmbetedAttributeValue((AssemblyFileVersionAttribute x) => x.Version));
        }

        private Assembly Assembly => _assembly ??= Assembly.GetEntryAssembly();

        public string CopyRight { get; } = @"Copyright © 2011-2021 Sample Devices Ltd., All Rights Reserved.";
        public string Version => _version.Value;

        public string ProductName { get; } = nameof(EasiCamera);       

        public string Company { get; } = "示例设备公司 (Sample Devices Ltd.)";


        public string this[string key]
        {
            get
            {
                // Only the ProductFamily key is known; any other key throws KeyNotFoundException
                // rather than returning null.
                return key switch
                {
                    "ProductFamily" => "Velsatec",
                    _ => throw new KeyNotFoundException($"Cannot find assembly info which contains the key {key}.")
                };
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private string GetEmbetedAttributeValue<T>(Func<T, string> getValue) where T : Attribute
        {
            // Returns an empty string when the assembly has no attribute of type T, so Version is
            // empty rather than null in that case.
            if (!(Assembly.GetCustomAttributes(typeof(T), false).FirstOrDefault() is T att))
                return string.Empty;
            return getValue(att);
        }
    }
}
