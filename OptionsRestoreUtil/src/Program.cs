/*
 * Rebuilds the per-user settings file path that .NET derives for an installed application, then
 * exports that application's and its plugins' settings into a fresh recovery folder under roaming
 * application data. Main reads the install and plugin folders from the registry and loads the
 * executable to get its company, name and version. GetTypeAndHashSuffix, GetEvidenceInfo, GetHash
 * and the base-32 encoder turn the assembly's evidence into the hashed folder suffix. Main then
 * reads user.config and writes main-application sections as files. It pushes plugin sections into
 * plugin settings types, then writes each plugin's getOptions output. Any exception ends the whole
 * run silently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Win32;

using System.IO;
using System.Security.Policy;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Xml;
using System.Reflection;

namespace OptionsRestoreUtil
{
    class Program
    {
        /// <summary>
        /// Thirty-two symbols, so any 5-bit value from 0 to 31 indexes it directly.
        /// </summary>
        private static readonly char[] s_Base32Char = {
            'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x',
            'y', 'z', '0', '1', '2', '3', '4', '5'
        };

        static void Main(string[] args)
        {
            try
            {
                string instDir, plugLoc, tempPath, appName, appTypeSuffix, appVer, reqAppName = "Megaupload Downloader.exe", combinedPath, configPath;
                Assembly asm;

                // If the key or a value is missing, a null dereference follows and the outer catch
                // ends the run.
                RegistryKey rKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\garbemex\Megaupload Downloader");
                
                instDir = (string)rKey.GetValue("InstDir");
                plugLoc = (string)rKey.OpenSubKey(@"plugDir").GetValue("server");

                // InstDir is concatenated directly, so the executable is found only when the
                // stored value ends with a path separator.
                asm = Assembly.LoadFile(instDir + reqAppName);

                appVer = asm.GetName().Version.ToString().Trim();
                tempPath = null;

                object[] comAttributes = asm.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);

                if (comAttributes != null && comAttributes.Length > 0)
                {
                    tempPath = ((AssemblyCompanyAttribute)comAttributes[0]).Company;

                    if (tempPath != null)
                        tempPath = tempPath.Trim();
                }

                // The company name becomes the first folder level; Validate keeps it a legal file
                // name of at most 25 characters.
                tempPath = Validate(tempPath, true);
                appName = Validate(reqAppName, true);

                // Lowercased with the invariant culture so the Path evidence, and thus its hash,
                // does not vary with casing or locale.
                string exePath = !string.IsNullOrEmpty(instDir) ? instDir.ToLower(System.Globalization.CultureInfo.InvariantCulture) : null;

                appName = !string.IsNullOrEmpty(appName) ? appName : Validate(asm.GetName().Name, true);
                appTypeSuffix = GetTypeAndHashSuffix(asm.Evidence, exePath);

                // A missing suffix nulls appName, and CombineIfValid then passes null all the way
                // to configPath, so File.OpenRead throws and the run ends.
                appName = !string.IsNullOrEmpty(appName) && !string.IsNullOrEmpty(appTypeSuffix) ? appName + appTypeSuffix : null;

                appVer = Validate(appVer, false);
                combinedPath = CombineIfValid(CombineIfValid(tempPath, appName), appVer);

                configPath = null;
                // The local application data root is used only when rooted; otherwise configPath
                // stays null and File.OpenRead throws.
                tempPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                if (Path.IsPathRooted(tempPath))
                    configPath = CombineIfValid(CombineIfValid(tempPath, combinedPath), "user.config");

                tempPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                tempPath += "\\opRecovery\\";

                // Deleting and recreating the folder leaves only files written by this run.
                if (Directory.Exists(tempPath))
                    Directory.Delete(tempPath, true);

                Directory.CreateDirectory(tempPath);

                XmlDocument xDoc = new XmlDocument();
                Stream str;

                using (str = File.OpenRead(configPath))
                    xDoc.Load(str);

                List<Assembly> plugins = new List<Assembly>();

                foreach(string _path in Directory.GetFiles(plugLoc, "*.dll"))
                    plugins.Add(Assembly.LoadFile(_path));

                // Takes the first userSettings element; if there is none, the access throws and
                // the run ends.
                foreach (XmlNode node in xDoc.GetElementsByTagName("userSettings")[0].ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        // Sections of the main application are wrapped in an op root so each
                        // output file is a single well-formed XML document named after its
                        // section.
                        if (node.Name.StartsWith("Megaupload_Downloader."))
                        {
                            byte[] bytes = Encoding.UTF8.GetBytes("<op>" + node.InnerXml + "</op>");
                            using (str = File.Create(tempPath + node.Name, bytes.Length))
                                str.Write(bytes, 0, bytes.Length);
                            continue;
                        }

                        // Each plugin is tried in turn; the first whose type accepts every setting
                        // wins via the break, and a failure moves on to the next assembly.
                        foreach (Assembly asmb in plugins)
                        {
                            Type settingsType = asmb.GetType(node.Name);

                            if (settingsType != null)
                            {
                                try
                                {
                                    object settings = settingsType.GetProperty("Default").GetValue(null, null);

                                    foreach (XmlNode child in node.ChildNodes)
                                    {
                                        if (child.NodeType == XmlNodeType.Element)
                                        {
                                            // Each setting element's name attribute selects a
                                            // property, and its first child's text is converted to
                                            // that property's type.
                                            PropertyInfo pInf = settingsType.GetProperty(child.Attributes["name"].Value);
                                            pInf.SetValue(settings, Convert.ChangeType(child.ChildNodes[0].InnerText, pInf.PropertyType), null);
                                        }
                                    }

                                    break;
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

                // Runs after the settings loop, so getOptions sees values already assigned to the
                // Default instances.
                foreach (Assembly _assembly in plugins)
                {
                    foreach (Type _type in _assembly.GetTypes())
                    {
                        // Plugin types are recognised only by having catchLink, a server field and
                        // setCaptchaType.
                        if (_type.GetMethod("catchLink") != null && _type.GetField("server") != null && _type.GetMethod("setCaptchaType") != null)
                        {
                            MethodInfo mInf = _type.GetMethod("getOptions");

                            if (mInf != null)
                            {
                                byte[] bytes = Encoding.UTF8.GetBytes(mInf.Invoke(null, new object[0]) as string);
                                // File.Create needs a positive buffer size, so an empty options
                                // string still gets a one-byte buffer; the file is named after the
                                // server field's constant value.
                                using (str = File.Create(tempPath + _type.GetField("server").GetRawConstantValue() as string, Math.Max(bytes.Length, 1)))
                                    str.Write(bytes, 0, bytes.Length);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Otherwise each invalid file-name character
        /// and each space becomes an underscore, e.g. "My App?" gives "My_App_". Truncation to 25
        /// characters applies only when limitSize is true.
        /// </summary>
        private static string Validate(string str, bool limitSize)
        {
            string val = str;

            if (!string.IsNullOrEmpty(val))
            {
                foreach (char invChar in Path.GetInvalidFileNameChars())
                    val = val.Replace(invChar, '_');

                val = val.Replace(' ', '_');

                if (limitSize)
                    val = val.Length > 25 ? val.Substring(0, 25) : val;

            }

            return val;
        }

        /// <summary>
        /// Returns null when either part is null, when Path.Combine throws, or when the result
        /// reaches 260 characters. A null then passes through every later call, so one failure
        /// nulls the whole chain.
        /// </summary>
        private static string CombineIfValid(string path1, string path2)
        {
            string combined = null;

            if (path1 != null && path2 != null)
            {
                try
                {
                    string combinedTemp = Path.Combine(path1, path2);

                    // Check the path still fits within MAX_PATH - see Windows Data Type documentation.
                    // Note that we're using a fixed value, because we need to ensure the path can be
                    // persisted across machines where it may be different due to the Windows install drive

                    if (combinedTemp.Length < 260) // MAX_PATH
                        combined = combinedTemp;
                }
                catch
                {
                }
            }

            return combined;
        }

        /// <summary>
        /// Serializes the chosen evidence with BinaryFormatter and hashes the bytes, giving e.g.
        /// "_StrongName_" followed by 32 base-32 characters. It returns null when there is no
        /// evidence or the hash is empty.
        /// </summary>
        static string GetTypeAndHashSuffix(Evidence evidence, string exePath)
        {
            string ret = null, typeName = null;

            object fullEvidenceInfo = GetEvidenceInfo(evidence, exePath, out typeName);
            if (fullEvidenceInfo != null && !string.IsNullOrEmpty(typeName))
            {
                MemoryStream fullEvidenceStream = new MemoryStream();

                BinaryFormatter fmt = new BinaryFormatter();
                fmt.Serialize(fullEvidenceStream, fullEvidenceInfo);

                // Move to beginning of file, since we're about to read it
                fullEvidenceStream.Position = 0;

                string hash = GetHash(fullEvidenceStream);
                if (!string.IsNullOrEmpty(hash))
                    ret = "_" + typeName + "_" + hash;
            }

            return ret;
        }

        // returns the evidence to use along with a well-known name of the
        // type of evidence it is
        static object GetEvidenceInfo(Evidence evidence, string exePath, out string typeName)
        {
            // A strong name found on the host evidence wins at once. Otherwise the last Url seen
            // is used, and failing both, the lowercased executable path.
            StrongName fullTrustAssemblySN = null;
            Url url = null;

            if (evidence != null)
            {
                IEnumerator e = evidence.GetHostEnumerator();
                Object obj = null;

                // Look for strong name or URL evidence
                while (e.MoveNext())
                {
                    obj = e.Current;
                    if (obj is StrongName)
                    {
                        fullTrustAssemblySN = (StrongName)obj;
                        break;
                    } else if (obj is Url)
                    {
                        url = (Url)obj;
                    }
                }
            }

            object fullEvidence = null;

            if (fullTrustAssemblySN != null)
            {
                fullEvidence = MakeVersionIndependent(fullTrustAssemblySN);
                typeName = "StrongName";
                return fullEvidence;
            } else if (url != null)
            {
                // Uppercased invariantly so URLs differing only in case hash the same.
                fullEvidence = url.Value.ToUpperInvariant();
                typeName = "Url";
                return fullEvidence;
            }
            else if (exePath != null)
            {
                fullEvidence = exePath;
                typeName = "Path";
                return fullEvidence;
            }

            typeName = null;
            return fullEvidence;
        }

        static StrongName MakeVersionIndependent(StrongName sn)
        {
            // Zeroing the version keeps the hash, and so the folder, the same across versions of
            // the same signed assembly.
            return new StrongName(sn.PublicKey, sn.Name, new Version(0, 0, 0, 0));
        }

        /// <summary>
        /// SHA-1 yields 20 bytes, which the encoder turns into 32 characters.
        /// </summary>
        static string GetHash(Stream s)
        {
            byte[] hashBytes;
            using (SHA1 hash = new SHA1CryptoServiceProvider())
                hashBytes = hash.ComputeHash(s);

            return ToBase32StringSuitableForDirName(hashBytes);
        }

        /// <summary>
        /// Every 5 input bytes (40 bits) become 8 characters, and missing bytes are padded with
        /// zero. The do-while means even an empty buffer yields eight 'a' characters.
        /// </summary>
        private static string ToBase32StringSuitableForDirName(byte[] buff)
        {
            StringBuilder sb = new StringBuilder();

            int numBytes = buff.Length;
            int offset = 0;

            do
            {
                // Example: with b0 = 33, the first character is s_Base32Char[33 & 31 = 1] = 'b',
                // and b0's top bits (33 & 224) >> 5 = 1 feed the sixth character.
                byte b0 = offset < numBytes ? buff[offset++] : (byte)0;
                byte b1 = offset < numBytes ? buff[offset++] : (byte)0;
                byte b2 = offset < numBytes ? buff[offset++] : (byte)0;
                byte b3 = offset < numBytes ? buff[offset++] : (byte)0;
                byte b4 = offset < numBytes ? buff[offset++] : (byte)0;

                sb.Append(s_Base32Char[b0 & 31]);
                sb.Append(s_Base32Char[b1 & 31]);
                sb.Append(s_Base32Char[b2 & 31]);
                sb.Append(s_Base32Char[b3 & 31]);
                sb.Append(s_Base32Char[b4 & 31]);

                // Really strange laying of bits to avoid chars that are valid path characters, but
                // not valid for DNS host names
                sb.Append(s_Base32Char[((b0 & 224) >> 5) | ((b3 & 96) >> 2)]);
                // Combines b1's top three bits with bits 5 and 6 of b4, giving an index of at most
                // 31.
                sb.Append(s_Base32Char[((b1 & 224) >> 5) | ((b4 & 96) >> 2)]);

                // Keeps b2's top three bits (0–7). The top bits of b3 and b4 then set bits 3 and
                // 4, so the index stays within 0–31.
                b2 >>= 5;
                //Set the leftmost bit
                if ((b3 & 128) != 0)
                    b2 |= 8;
                //Set the sec from left bit
                if ((b4 & 128) != 0)
                    b2 |= 16;
                // With the six characters above, each group emits exactly eight characters.
                sb.Append(s_Base32Char[b2]);
            }
            while (offset < numBytes);

            // For a 20-byte SHA-1 hash the loop runs four times.
            return sb.ToString();
        }
    }
}
