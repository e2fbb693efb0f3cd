// Stand-in for the device's app storage: shared preferences files and the Android keystore's keys, kept as JSON in Device.DataDirectory.
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AndroidStandIn
{
    internal static class Storage
    {
        internal static JsonObject Load(string relativePath)
        {
            var path = Path.Combine(Device.DataDirectory, relativePath);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject() : new JsonObject();
        }

        internal static void Save(string relativePath, JsonObject content)
        {
            var path = Path.Combine(Device.DataDirectory, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    // The "AndroidKeyStore" provider: RSA keys by alias, with whether using the private key needs the user's authentication.
    internal static class KeyStoreFile
    {
        internal const string ProviderName = "AndroidKeyStore";
        private const string FileName = "keystore/keys.json";
        private static readonly object Lock = new object();

        internal static RSA Get(string alias)
        {
            lock (Lock)
            {
                var entry = Storage.Load(FileName)[alias];
                if (entry == null)
                {
                    return null;
                }
                var rsa = RSA.Create();
                // Unlike the Android keystore, which never exports private keys, this stub stores
                // PKCS#8 in a file and returns it.
                rsa.ImportPkcs8PrivateKey(System.Convert.FromBase64String((string)entry["pkcs8"]), out _);
                return rsa;
            }
        }

        internal static bool RequiresAuthentication(string alias)
        {
            lock (Lock)
            {
                // Only a stored flag; unlike Android, no authentication is enforced before the key
                // is used.
                return (bool?)Storage.Load(FileName)[alias]?["userAuthenticationRequired"] ?? false;
            }
        }

        internal static void Put(string alias, RSA rsa, bool userAuthenticationRequired)
        {
            lock (Lock)
            {
                var keys = Storage.Load(FileName);
                keys[alias] = new JsonObject
                {
                    ["pkcs8"] = System.Convert.ToBase64String(rsa.ExportPkcs8PrivateKey()),
                    ["userAuthenticationRequired"] = userAuthenticationRequired
                };
                Storage.Save(FileName, keys);
            }
        }

        internal static void Delete(string alias)
        {
            lock (Lock)
            {
                var keys = Storage.Load(FileName);
                if (keys.Remove(alias))
                {
                    Storage.Save(FileName, keys);
                }
            }
        }
    }
}
