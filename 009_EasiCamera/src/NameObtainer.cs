/*
 * Keeps a process-wide map from MAC address to display name, loaded from a text file of
 * "key:value" lines and saved back in full whenever a name is added or changed. Read and Write
 * take the same lock, so a load and a save never overlap, while AddOrModifyMacName updates the map
 * directly and runs Write on the thread pool.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace EasiCamera
{
    public class NameObtainer
    {
        private static readonly object _lockObject = new object();

        public static ConcurrentDictionary<string, string> MacNamePairs { get; } =
            new ConcurrentDictionary<string, string>();

        public static ConcurrentDictionary<string, string> Read(string path)
        {
            lock (_lockObject)
            {
                try
                {
                    // A missing file leaves the map as it is; the shared map itself is returned,
                    // not a copy.
                    if (File.Exists(path))
                    {
                        //当可以读取时
                        using (var sr = new StreamReader(path, Encoding.Default))
                        {
                            string line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                var keyValue = line.Split(new[] {':'});
                                // A line that splits into anything other than exactly two parts is
                                // skipped, so an entry containing a second ":" is dropped; TryAdd
                                // keeps whatever value is already in the map for a repeated key.
                                if (keyValue.Length == 2)
                                {
                                    MacNamePairs.TryAdd(keyValue[0], keyValue[1]);
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    Sytazo.IO.Log.Error("Read Mac Name Pairs Error!", exception);
                }
                return MacNamePairs;
            }
        }

        private static void Write(string path)
        {
            lock (_lockObject)
            {
                try
                {
                    // Overwrites the file with the current pairs; enumerating the
                    // ConcurrentDictionary does not block concurrent updates, so a pair changed
                    // mid-write may only reach the file on the next save.
                    using (var sw = new StreamWriter(path, false, Encoding.UTF8))
                    {
                        foreach (var data in MacNamePairs)
                        {
                            sw.WriteLine(data.Key + ":" + data.Value);
                        }

                        sw.Flush();
                        sw.Close();
                    }
                }
                catch (Exception exception)
                {
                    Sytazo.IO.Log.Error("Write Mac Name Pairs Error!", exception);
                }
            }
        }

        public static void AddOrModifyMacName(string mac, string name)
        {
            if (string.IsNullOrEmpty(mac))
                return;

            // Colons are stripped so the key does not collide with the ":" separator of the file.
            // Example: "AA:BB:CC:DD:EE:FF" is stored as "AABBCCDDEEFF".
            mac = mac.Replace(":", "");

            // An existing address is given the new name.
            MacNamePairs[mac] = name;

            // Each change starts its own background save of the whole map; the lock serialises the
            // saves, but their order is not fixed.
            Task.Run(() =>
            {
                Write(EC.Path.MacNamePairFile);
            });
        }
    }
}
