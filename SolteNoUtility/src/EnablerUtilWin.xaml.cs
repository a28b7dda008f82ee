/*
 * Lists installed releases found in the current user's registry as checkboxes and, once confirmed,
 * writes demand-load entries so each chosen release loads one of four builds of the SolteNo
 * library. The constructor fills VersionsStack by walking release and product subkeys, using each
 * product's LocalRootFolder as the label and the product subkey name as the checkbox Tag. It then
 * builds the four library paths next to the running assembly. OkButton_Click passes the checked
 * Tags to AddDemandLoadRegistryEntry, which walks the same tree with write access and picks a
 * build from the release subkey's name. The window closes only if that write succeeds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace SolteNoUtility
{
    /// <summary>
    /// Interaction logic for EnablerUtilWin.xaml
    /// </summary>
    public partial class EnablerUtilWin : Window
    {
        /// <summary>
        /// Stay empty until GetEnablerString runs in the constructor; they are first read when OK
        /// is clicked.
        /// </summary>
        private string enablerPath = "";
        private string enabler2013Path = "";
        private string enabler2015Path = "";
        private string enabler2018Path = "";
        /// <summary>
        /// Used three ways: as the DLL file name, as the Applications subkey name and as the
        /// DESCRIPTION value.
        /// </summary>
        private string enablerName = "SolteNo";

        public EnablerUtilWin()
        {
            this.InitializeComponent();
            GetAutoCADVersions();
            GetEnablerString();
        }

        private void GetEnablerString()
        {
            // Paths are built from the running assembly's folder, so the Release* folders must sit
            // beside the executable; e.g. base C:\Tools gives C:\Tools\Release2015\SolteNo.dll.
            string basePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            enablerPath = basePath + "\\Release\\" + enablerName + ".dll";
            enabler2013Path = basePath + "\\Release2013\\" + enablerName + ".dll";
            enabler2015Path = basePath + "\\Release2015\\" + enablerName + ".dll";
            enabler2018Path = basePath + "\\Release2018\\" + enablerName + ".dll";
        }

        private void GetAutoCADVersions()
        {
            // Clearing first means the count check further down sees only checkboxes added by this
            // pass.
            VersionsStack.Children.Clear();
            string localRootFolder = "";
            string acTag = "";

            string keyPath = @"Software\Autodesk\AutoCAD";
            RegistryKey rk = Registry.CurrentUser;
            try
            {
                using (RegistryKey acad = rk.OpenSubKey(keyPath))
                {
                    if (acad != null)
                    {
                        // enumerate all keys in the "Acad"
                        foreach (string s in acad.GetSubKeyNames())
                        {
                            // did AutoDesk forget to delete AutoCAD-16.0 and 17.0 from the registry?
                            // if they did, lets work around that by excluding those last entries
                            if (s.Contains("R16") || s.Contains("R17"))
                                continue;

                            // Opened read-only; the write pass reopens the same keys with write
                            // access.
                            using (RegistryKey key2 = acad.OpenSubKey(s))
                            {
                                foreach (string s2 in key2.GetSubKeyNames())
                                {
                                    //look for a key named ACAD-3xxx
                                    if (s2.Contains("ACAD"))
                                    {
                                        using (RegistryKey key3 = key2.OpenSubKey(s2))
                                        {
                                            if (key3 != null)
                                            {
                                                try
                                                {
                                                    // this value tells where acad is installed
                                                    acTag = s2;
                                                    // A missing value gives null and is skipped by the
                                                    // IsNullOrEmpty check; a non-string value makes the
                                                    // cast throw, and the catch resets both fields.
                                                    localRootFolder = (string)key3.GetValue("LocalRootFolder");
                                                }
                                                catch
                                                {
                                                    acTag = "";
                                                    localRootFolder = "";
                                                }
                                            }
                                            else
                                            {
                                                acTag = "";
                                                localRootFolder = "";
                                            }
                                        }
                                        if (!String.IsNullOrEmpty(localRootFolder))
                                        {
                                            string localRoot = ParseLocalRootFolder(localRootFolder);

                                            // The label is added only when ParseLocalRootFolder
                                            // found an "Autodesk" segment with something after it;
                                            // otherwise it returns its input unchanged and the
                                            // product is skipped.
                                            if (String.Compare(localRoot, localRootFolder, true) != 0)
                                            {
                                                // The Tag keeps the product subkey name so
                                                // AddDemandLoadRegistryEntry can match it against
                                                // the same names later.
                                                AddCheckBoxToVersionStack(localRoot, acTag);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // An empty stack means nothing can be registered, so OK is disabled rather than
                // left clickable.
                if (VersionsStack.Children.Count <= 0)
                {
                    MessageBox.Show("There were no valid AutoCAD versions found for this enabler.\n\nContact support@vendor.example for further help.");
                    OkButton.IsEnabled = false;
                }
            }
            catch
            {
                MessageBox.Show("Failed to read AutoCAD registry keys. Aborting...");
                OkButton.IsEnabled = false;
            }            
        }

        /// <summary>
        /// Returns true whenever the walk finishes without an exception, even if no subkey matched
        /// registryKeys and nothing was written.
        /// </summary>
        private bool AddDemandLoadRegistryEntry(List<string> registryKeys)
        {
            bool rtn = false;
            string gePath = "";
            string keyPath = @"Software\Autodesk\AutoCAD";
            RegistryKey rk = Registry.CurrentUser;
            try
            {
                using (RegistryKey acad = rk.OpenSubKey(keyPath, true))
                {
                    if (acad != null)
                    {
                        // enumerate all keys in the "Acad"
                        foreach (string s in acad.GetSubKeyNames())
                        {
                            // Substring tests on the release subkey name pick the build; e.g. a
                            // name containing "R20" or "R21" gets the Release2015 DLL, and any
                            // name not listed falls through to the plain Release DLL.
                            if (s.Contains("R19"))
                            {
                                gePath = enabler2013Path;
                            }
                            else if (s.Contains("R20") || s.Contains("R21"))
                            {
                                gePath = enabler2015Path;
                            }
                            else if (s.Contains("R22.0") || s.Contains("R23.0") || s.Contains("R23.1") || s.Contains("R24.0") || s.Contains("R24.1") || s.Contains("R24.2"))
                            {
                                gePath = enabler2018Path;
                            }
                            else
                            {
                                gePath = enablerPath;
                            }

                            // Opened with write access because Applications may have to be created
                            // beneath it.
                            using (RegistryKey key2 = acad.OpenSubKey(s, true))
                            {
                                foreach (string s2 in key2.GetSubKeyNames())
                                {
                                    // Matching is by exact name against the Tags collected from
                                    // the checkboxes, so a product subkey name that appears under
                                    // more than one release is written under each.
                                    if (registryKeys.Contains(s2))
                                    {
                                        using (RegistryKey key3 = key2.OpenSubKey(s2, true))
                                        {
                                            // CreateSubKey opens Applications if it exists and
                                            // creates it if not, so running this again overwrites
                                            // the same values instead of adding duplicates.
                                            using (RegistryKey key4 = key3.CreateSubKey("Applications"))
                                            {
                                                if (key4 != null)
                                                {
                                                    using (RegistryKey key5 = key4.CreateSubKey(enablerName))
                                                    {
                                                        if (key5 != null)
                                                        {
                                                            key5.SetValue("DESCRIPTION", enablerName, RegistryValueKind.String);
                                                            key5.SetValue("LOADCTRLS", 2, RegistryValueKind.DWord);
                                                            // LOADER gets the build path picked for the current
                                                            // release subkey, so products under different
                                                            // releases can point at different DLLs.
                                                            key5.SetValue("LOADER", gePath, RegistryValueKind.String);
                                                            key5.SetValue("MANAGED", 1, RegistryValueKind.DWord);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                rtn = true;
                MessageBox.Show("SolteNo Registered successfully.");
            }
            catch
            {
                rtn = false;
                MessageBox.Show("Failed to set Autoload registry keys.");
            }

            return rtn;
        }

        /// <summary>
        /// Every checkbox starts checked, so by default OK registers all listed products.
        /// </summary>
        private void AddCheckBoxToVersionStack(string cbContent, string cbTag)
        {
            // create a new checkbox & add it to the stack
            CheckBox acXCb = new CheckBox();
            acXCb.Margin = new Thickness(5, 3, 0, 0);
            acXCb.Content = cbContent;
            acXCb.Tag = cbTag;
            acXCb.IsChecked = true;
            VersionsStack.Children.Add(acXCb);
        }

        /// <summary>
        /// Returns the path segment right after the last "Autodesk" segment, matched without regard
        /// to case, or the whole input if there is none; e.g. "C:\Program Files\Autodesk\Suite
        /// 2020\" splits to [C:, Program Files, Autodesk, Suite 2020, ""] and returns "Suite 2020".
        /// </summary>
        private string ParseLocalRootFolder(string localRootFolder)
        {
            string acVersion = localRootFolder;

            // parse the path
            string[] split = localRootFolder.Split(new Char[] { '\\' });
            for (int i = 0; i < split.Length; i++)
            {
                if (String.Compare(split[i], "Autodesk", true) == 0)
                {
                    // The bound check stops a path ending in "Autodesk" with no trailing backslash
                    // from reading past the array.
                    if (i < split.Length - 1)
                    {
                        acVersion = split[i + 1];
                    }
                }
            }

            return acVersion;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            List<string> regKeys = new List<string>();
            foreach(object obj in VersionsStack.Children)
            {
                // Only CheckBox children are read, so any other element placed in the stack is
                // ignored.
                CheckBox cb = obj as CheckBox;
                if (cb != null)
                {
                    // These checkboxes are not three-state, so IsChecked holds true or false here.
                    if(cb.IsChecked.Value)
                    {
                        // Tag holds the product subkey name set when the checkbox was created.
                        regKeys.Add(cb.Tag.ToString());
                    }
                }
            }

            if (regKeys.Count > 0)
            {
                if (AddDemandLoadRegistryEntry(regKeys))
                {
                    // The cancel handler is reused just to close the window; if registration fails
                    // the window stays open so the user can retry.
                    CancelButton_Click(null, null);
                }
            }
            else
            {
                // Nothing is written to the registry when no box is checked.
                MessageBox.Show("Please make at least 1 selection.");                
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
