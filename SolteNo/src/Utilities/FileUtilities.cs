using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.ApplicationServices;


namespace SolteNo.Utilities
{
    public static class FileUtilities
    {
        /// <summary>
        /// Searches the folders, if necessary, to find the file passed as the "Filename" argument.  Steps it takes:
        /// 1. First checks if the file exists in the folder of the current drawing (for an autosave file the saved drawing's folder is used).
        /// 2. If not found, and the parameter "searchDwgParentFolders" is true, then will search the parent folders of the drawing.
        /// 3. If still not found, and the parameter "useSupportFileSearchPaths" is true, then will search the support file search path.
        /// 4. If still not found, the file name passed is returned.
        /// </summary>
        /// <param name="fileName">FileName to locate</param>
        /// <param name="searchDwgParentFolders">Whether to search parent folders of the DWG running the command</param>
        /// <param name="useSupportFileSearchPaths">Whether to search the DWG support file paths</param>
        /// <param name="defaultPath">Not used</param>
        /// <param name="maxParentSearch">Maximum number of parent folders to search</param>
        /// <returns>The full path of the file found, or the file name passed</returns>
        public static string LocateFile(Database dwg, string fileName, bool searchDwgParentFolders, bool useSupportFileSearchPaths, string defaultPath,
            int maxParentSearch )
        {
            // by default return the filename passed, if all the other searches fail
            string results = fileName;

            // Any exception falls back to returning the file name as passed, or to a partly built
            // path if it happened after that point.
            try // use some error checking because all this sting calculations could mean a failure
            {
                // Step 1. Check the current drawing folder
                string thisDWGFullPath = AcUtilities.ActiveDocNameAndPath;


                // if this is a backup file, then use the path of the currently saved drawing
                bool isBackupDwg = thisDWGFullPath.EndsWith(".sv$");
                // An autosave file sits in the temporary folder, so the folder of the drawing it
                // came from is searched instead.
                if (isBackupDwg == true)
                {
                    thisDWGFullPath = dwg.OriginalFileName;
                }

                char[] pathSeperators = new char[1] { Path.DirectorySeparatorChar };
                // The path is split on the folder separator (a backslash on Windows), and the
                // last part is the drawing file name that gets stripped off.
                string[] fileParts = thisDWGFullPath.Split(pathSeperators);
                Array.Reverse(fileParts);
                results = thisDWGFullPath.Substring(0,
                    thisDWGFullPath.Length - fileParts[0].Length)
                    + fileName;

                // Step 2. Check each parent of the drawing folder (up to max folders) for the file
                if (File.Exists(results) == false && searchDwgParentFolders == true)
                {
                    int trackParentFolderSearch = maxParentSearch;

                    // This first removal drops the file name, leaving the drawing folder; each
                    // pass of the loop then moves up one level.
                    results = results.Remove(results.LastIndexOf(pathSeperators[0]));

                    // The length check stops the search at a drive root such as "C:", before
                    // LastIndexOf returns -1.
                    while (string.IsNullOrEmpty(results) == false
                        && results.Length > 2
                        && trackParentFolderSearch > 0)
                    {
                        results = results.Remove(results.LastIndexOf(pathSeperators[0]));
                        if (File.Exists(results + pathSeperators[0] + fileName))
                        {
                            results = results + pathSeperators[0] + fileName;
                            break; // we found it so break
                        }
                        trackParentFolderSearch--;
                    }
                }

                // Step 3. Check the support file path
                if (File.Exists(results) == false && useSupportFileSearchPaths == true)
                {
                    // ACADPREFIX	Lists the current support file search paths

                    string supportPath = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADPREFIX") as string;
                    if (string.IsNullOrEmpty(supportPath) == false)
                    {
                        char[] separators = new char[1] { ';' };
                        string[] supportFolders = supportPath.Split(separators);
                        foreach (string eachFolder in supportFolders)
                        {
                            // Support folders are joined with the folder separator, so an empty
                            // entry from a trailing ';' checks "\file".
                            if (System.IO.File.Exists(eachFolder + pathSeperators[0] + fileName))
                            {
                                results = eachFolder + pathSeperators[0] + fileName;
                                break; // we found it so break
                            }
                        }
                    }
                }

                // When no search found the file, the bare file name is returned instead of a path
                // that does not exist.
                if (File.Exists(results) == false) results = fileName;
            }
            catch
            {
                AcUtilities.EditorWriteMessage("\nError during LocateFile searching for " + fileName);
            }

            return results;
        }
    }
}
