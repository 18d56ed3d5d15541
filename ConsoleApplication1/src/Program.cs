/*
 * Applies pipe-separated command-line arguments, in order, as registry edits under
 * HKEY_LOCAL_MACHINE. A three-part argument opens a key and deletes or sets a value, a two-part
 * argument sets another value on that open key, and any argument that throws is skipped.
 */
using System;
using Microsoft.Win32;

namespace ConsoleApplication1
{
    class Program
    {
        static void Main(string[] args)
        {
            // Holds the key opened by the latest three-part argument, for later two-part arguments
            // to use.
            RegistryKey key = null;

            foreach (string arg in args)
            {
                string[] argItems;
                try
                {
                    argItems = arg.Split('|');
                    // For example, "remove|Software\App|Name" deletes a value,
                    // "Software\App|Name|Data" sets one, and "Name2|Data2" splits into two parts.
                    if (argItems.Length == 3)
                    {
                        if (key != null)
                            key.Close();
                        if (argItems[0].ToLower() == "remove")
                        {
                            key = Registry.LocalMachine.OpenSubKey(argItems[1], true);

                            key.DeleteValue(argItems[2]);
                        }
                        else
                        {
                            key = Registry.LocalMachine.OpenSubKey(argItems[0], true);

                            key.SetValue(argItems[1], argItems[2]);
                        }
                    }
                    else if (argItems.Length == 2)
                    {
                        // A two-part argument that comes before any three-part argument has no
                        // open key and is ignored.
                        if (key != null)
                        {
                            key.SetValue(argItems[0], argItems[1]);
                        }
                    }                    
                }
                catch
                {
                    continue;
                }
            }
            if (key != null)
                key.Close();
        }
    }
}
