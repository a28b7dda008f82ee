/*
 * Sets up the SolteNo extension when AutoCAD loads it. Initialization registers three overrules on
 * the base entity class, each narrowed by an extension dictionary key, turns global overruling on
 * and regenerates so existing drawings pick them up. It then wires document, database and plot
 * events: layer changes raise a shared flag, activated documents get missing SyroDex ids, and
 * plotting stores the current plot rotation in a static field. Commands toggle the label overrule
 * and add or remove a per-user autoload registry entry for this assembly.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.ApplicationServices;
using SolteNo.SyroDexClasses;
using SolteNo.Utilities;
using SolteNo.Layers;
using SolteNo.Enumerations;
using SolteNo.DrawOverrules;

namespace SolteNo
{
    public class Loader : IExtensionApplication
    {
        /// <summary>
        /// Tracks whether DtDrawOverrule is registered. It starts true because Initialize adds it,
        /// and DTLabels uses it to choose between removing and adding, so it must stay in step with
        /// the real registration.
        /// </summary>
        private static bool IsOverruling = true;
        public static bool DrawStructureAsLines = false;

        void IExtensionApplication.Initialize()
        {
            // Each overrule is attached to the base Entity class, so it sees every entity type,
            // and the filter set next narrows it to entities whose extension dictionary holds the
            // given key. The false argument adds it after existing overrules instead of at the
            // head.
            Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), DtDrawOverrule.theOverrule, false);
            DtDrawOverrule.theOverrule.SetExtensionDictionaryEntryFilter("DTDSDATA");
            Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), ILabelDrawOverrule.theOverrule, false);
            ILabelDrawOverrule.theOverrule.SetExtensionDictionaryEntryFilter("Part3d");
            Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), AecTransOverrule.theOverrule, false);
            AecTransOverrule.theOverrule.SetExtensionDictionaryEntryFilter("DTDSDATA");
            // Registered overrules take no effect until global overruling is on; the regen then
            // redraws entities already in the drawing through them.
            Overrule.Overruling = true;
            ActiveEditor.WriteMessage("" + Environment.NewLine + "SolteNo - Active..." + Environment.NewLine);
            ActiveEditor.Regen();

            AcApp.DocumentManager.DocumentCreated += new DocumentCollectionEventHandler(DocumentCreated);
            AcApp.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(DocumentActivated);
            // Only the database of the document active at load is hooked here; other documents get
            // the same handler in DocumentActivated.
            AcUtilities.ActiveDoc.Database.ObjectModified += new ObjectEventHandler(WorkingDB_ObjectModified);

            AcUtilities.AcadVersion = GetAcadVersion();

            // The manager is kept in a field so its event subscriptions last while the application
            // is loaded; its handlers write the static rotation field.
            plotReactor = new PlotReactorManager();
            plotReactor.BeginDocument += new BeginDocumentEventHandler(BeginDocument);
            plotReactor.BeginPage += new BeginPageEventHandler(BeginPage);
        }

        void IExtensionApplication.Terminate()
        {
        }

        private static Document ActiveDocument
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; }
        }

        private static Editor ActiveEditor
        {
            get { return ActiveDocument.Editor; }
        }

        public static void AddApplicationIdleEventListener()
        {
            AcApp.Idle += Application_Idle;
        }

        public static void RemoveApplicationIdleEventListener()
        {
            AcApp.Idle -= Application_Idle;
        }

        /// <summary>
        /// Takes the first four characters of the host version and maps them to an enum member, so
        /// a version beginning "24.2" gives Version2023. "17.0" and any prefix not listed give
        /// NullVersion.
        /// </summary>
        public static AcadVersionEnum GetAcadVersion()
        {
            string versionKey = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.ToString().Substring(0, 4);
            switch (versionKey)
            {
                case "17.0":
                    {
                        return AcadVersionEnum.NullVersion;
                    }
                case "17.1":
                    {
                        return AcadVersionEnum.Version2008;
                    }
                case "17.2":
                    {
                        return AcadVersionEnum.Version2009;
                    }
                case "18.0":
                    {
                        return AcadVersionEnum.Version2010;
                    }
                case "18.1":
                    {
                        return AcadVersionEnum.Version2011;
                    }
                case "18.2":
                    {
                        return AcadVersionEnum.Version2012;
                    }
                case "19.0":
                    {
                        return AcadVersionEnum.Version2013;
                    }
                case "19.1":
                    {
                        return AcadVersionEnum.Version2014;
                    }
                case "20.0":
                    {
                        return AcadVersionEnum.Version2015;
                    }
                case "20.1":
                    {
                        return AcadVersionEnum.Version2016;
                    }
                case "21.0":
                    {
                        return AcadVersionEnum.Version2017;
                    }
                case "22.0":
                    {
                        return AcadVersionEnum.Version2018;
                    }
                case "23.0":
                    {
                        return AcadVersionEnum.Version2019;
                    }
                case "23.1":
                    {
                        return AcadVersionEnum.Version2020;
                    }
                case "24.0":
                    {
                        return AcadVersionEnum.Version2021;
                    }
                case "24.1":
                    {
                        return AcadVersionEnum.Version2022;
                    }
                case "24.2":
                    {
                        return AcadVersionEnum.Version2023;
                    }

            }
            return AcadVersionEnum.NullVersion;
        }

        private static void Application_Idle(object sender, EventArgs e)
        {
            // refreshing labels and hyper-links has to be done at the event Application idle
            // because autoCAD has the tendency to regenerate them back
            LabelRefreshHelper.RefreshGraphicsOnList();
        }

        /// <summary>
        /// Class names are compared ignoring case. Only a modified layer table record sets the
        /// shared UpdateLayerListFlag; every other modification is ignored.
        /// </summary>
        private static void WorkingDB_ObjectModified(object sender, ObjectEventArgs e)
        {
            if (String.Compare(e.DBObject.ObjectId.ObjectClass.Name, "AcDbLayerTableRecord", true) == 0)
                LayerUtilities.UpdateLayerListFlag = true;    // somewhere, a change was made to
                                                              // the layer properties
        }

        /// <summary>
        /// Subscribes the newly active document's database and then assigns missing ids. Activating
        /// the same document again adds the handler again, so it runs once per subscription, but it
        /// only sets a flag to true. Any exception is swallowed, so switching documents is not
        /// interrupted.
        /// </summary>
        public static void DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                e.Document.Database.ObjectModified += new ObjectEventHandler(WorkingDB_ObjectModified);
                VerifySyroDexIds();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reloads user data for the new document; any failure is ignored.
        /// </summary>
        public static void DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                UserData.RefreshCurrentDocUserData();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Last plot rotation seen by the plot handlers below; it is public and static so it can be
        /// read without a Loader instance.
        /// </summary>
        public static PlotRotation rotation;
        private PlotReactorManager plotReactor;

        /// <summary>
        /// Reads the override rotation at the start of a plot job; any exception while reading it
        /// falls back to Degrees000.
        /// </summary>
        public void BeginDocument(object sender, BeginDocumentEventArgs e)
        {
            try
            {
                rotation = e.PlotInfo.OverrideSettings.PlotRotation;
            }
            catch
            {
                rotation = PlotRotation.Degrees000;
            }
        }

        /// <summary>
        /// Reads the rotation again for each page so the value follows the page being plotted, with
        /// the same Degrees000 fallback.
        /// </summary>
        public void BeginPage(object sender, BeginPageEventArgs e)
        {
            try
            {
                rotation = e.PlotInfo.OverrideSettings.PlotRotation;
            }
            catch
            {
                rotation = PlotRotation.Degrees000;
            }
        }

        /// <summary>
        /// Walks model space of the active document and gives each SyroDex object that has no id a
        /// new one, stored as an extra string at the end of its DTDSDATA XData. The document is
        /// locked because the pass can run from an event such as DocumentActivated rather than from
        /// a command.
        /// </summary>
        public static void VerifySyroDexIds()
        {
            using (DocumentLock docLock = AcUtilities.ActiveDoc.LockDocument())
            using (Transaction tr = AcUtilities.TransMan.StartOpenCloseTransaction())
            {
                BlockTable bt = (tr.GetObject(AcUtilities.ActiveDoc.Database.BlockTableId, OpenMode.ForWrite) as BlockTable);
                BlockTableRecord ms = (tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord);
                if (ms != null)
                {
                    foreach (ObjectId objId in ms)
                    {
                        // Entities are opened for read and upgraded only when an id has to be
                        // written, so unchanged entities are not marked as modified.
                        Entity obj = (tr.GetObject(objId, OpenMode.ForRead) as Entity);
                        DtObject dtobj = null;
                        if (obj != null)
                            dtobj = DtFittingUtilities.GetDtObject(obj);
                        // Only objects recognised as DtObject and still lacking an id are handled;
                        // if the entity has no DTDSDATA XData the buffer is null and it is
                        // skipped.
                        if (dtobj != null && dtobj.DtId == null)
                        {
                            // A failure on one entity is ignored so the loop carries on through
                            // the rest of model space.
                            try
                            {
                                SyroDexId dtId = new SyroDexId();
                                using (Autodesk.AutoCAD.DatabaseServices.ResultBuffer rb = obj.GetXDataForApplication("DTDSDATA"))
                                {
                                    if (rb != null)
                                    {
                                        obj.UpgradeOpen();
                                        // The id is appended after the existing values, so earlier
                                        // entries keep their positions and the id becomes the last
                                        // item; assigning the buffer back replaces this
                                        // application's whole XData list.
                                        rb.Add(new TypedValue((int)DxfCode.XDataAsciiString, dtId.ToString()));
                                        rb.AsArray();
                                        obj.XData = rb;
                                        // Marks the graphics as changed so the entity is redrawn
                                        // with its new id.
                                        obj.RecordGraphicsModified(true);
                                        obj.Dispose();
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                // Without this commit the open-close transaction would end without keeping the
                // XData changes.
                tr.Commit();
            }
        }

        #region SyroDex Commands

        /// <summary>
        /// Toggles only the label draw overrule; the Part3d label overrule and the transform
        /// overrule stay registered. When re-added, the true argument puts it at the head of the
        /// overrule list, ahead of others, and its DTDSDATA filter is set again. Any exception is
        /// swallowed without a message.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("DTLabels")]
        public static void dtdsLabelToggle()
        {
            try
            {
                if (IsOverruling)
                {
                    // Turn overruling Off
                    Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), DtDrawOverrule.theOverrule);
                    IsOverruling = false;
                    ActiveEditor.WriteMessage("\nSyroDex Labels Disabled\n");
                    ActiveEditor.Regen();
                }
                else
                {
                    // Turn overruling On
                    Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), DtDrawOverrule.theOverrule, true);
                    DtDrawOverrule.theOverrule.SetExtensionDictionaryEntryFilter("DTDSDATA");
                    IsOverruling = true;
                    ActiveEditor.WriteMessage("\nSyroDex Labels Enabled\n");
                    ActiveEditor.Regen();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes DESCRIPTION, LOADCTRLS, LOADER (the assembly's file path) and MANAGED under
        /// Applications in the current user's key for the running product. A subkey with the
        /// assembly's name in any letter case stops the command before anything is changed. If the
        /// product key cannot be opened, the resulting exception ends in the error message.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("DTRegister")]
        public static void dtdsDemandLoadRegister()
        {
            try
            {
                Assembly me = Assembly.GetExecutingAssembly();
                string asmName = me.GetName().Name;
                string asmLoc = me.Location;
                int ctrls = 2;
                string product = HostApplicationServices.Current.UserRegistryProductRootKey;
                // Opened writable so the Applications subkey can be created if missing;
                // CreateSubKey opens it instead when it already exists.
                using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(product, true))
                {
                    using (RegistryKey app = reg.CreateSubKey("Applications"))
                    {
                        string[] exKeyList = app.GetSubKeyNames();
                        // Registry key names ignore case (and some registries give them back
                        // in lower case), so the names are compared without regard to case.
                        foreach (string exKey in exKeyList)
                            if (exKey.Equals(asmName, StringComparison.OrdinalIgnoreCase))
                            {
                                ActiveEditor.WriteMessage("\nSyroDex Enabler Already Registered For Autoload\n");
                                return;
                            }
                        using (RegistryKey sysreg = app.CreateSubKey(asmName))
                        {
                            sysreg.SetValue("DESCRIPTION", asmName, Microsoft.Win32.RegistryValueKind.String);
                            sysreg.SetValue("LOADCTRLS", ctrls, Microsoft.Win32.RegistryValueKind.DWord);
                            sysreg.SetValue("LOADER", asmLoc, Microsoft.Win32.RegistryValueKind.String);
                            sysreg.SetValue("MANAGED", 1, Microsoft.Win32.RegistryValueKind.DWord);
                        }
                    }
                }
                ActiveEditor.WriteMessage("\nSyroDex Enabler Registered For Autoload\n");
            }
            catch
            {
                ActiveEditor.WriteMessage("\nError Registering SyroDex Enabler For Autoload\n");
            }
        }

        /// <summary>
        /// The product key is opened read-only and only Applications is opened writable, which is
        /// enough to delete the child tree. The success message is printed even when no matching
        /// key existed.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("DTUnRegister")]
        public static void dtdsDemandLoadRemove()
        {
            try
            {
                RegistryKey userHive = Registry.CurrentUser;
                string asmName = Assembly.GetExecutingAssembly().GetName().Name;
                string product = HostApplicationServices.Current.UserRegistryProductRootKey;
                using (RegistryKey reg = userHive.OpenSubKey(product))
                {
                    using (RegistryKey app = reg.OpenSubKey("Applications", true))
                    {
                        bool isListed = false;
                        string[] exKeyList = app.GetSubKeyNames();
                        // The scan ignores case; the delete then passes the assembly's own name,
                        // which registry key lookup also matches regardless of case.
                        foreach (string exKey in exKeyList)
                            if (String.Compare(exKey, asmName, true) == 0)
                            {
                                isListed = true;
                            }
                        if (isListed)
                        {
                            app.DeleteSubKeyTree(asmName);
                        }
                    }
                }
                ActiveEditor.WriteMessage("\nSyroDex Enabler UnRegistered From Autoload\n");
            }
            catch
            {
                ActiveEditor.WriteMessage("\nError UnRegistering SyroDex Enabler From Autoload\n");
            }
        }

        #endregion SyroDex Commands
    }
}
