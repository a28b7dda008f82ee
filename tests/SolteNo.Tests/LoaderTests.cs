/*
 * These tests drive the plug-in through HostSession, which either opens a sample drawing or starts
 * with none when given null, runs command lines and returns their printed output. Assertions check
 * that output together with registry entries, entity xdata and static fields on Loader,
 * AcUtilities and LayerUtilities. Those static fields outlive a session, so a test that reads one
 * sets or provokes it first rather than trusting its starting value. Each test disposes its
 * session before the next one begins.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;
using SolteNo.Enumerations;
using SolteNo.Layers;
using SolteNo.Utilities;
using Xunit;

namespace SolteNo.Tests
{
    /// <summary>
    /// The plug-in's start and what it hooks: load, its three commands, document, layer, plot and
    /// move events, each run from the host example.
    /// </summary>
    public class LoaderTests
    {
        /// <summary>
        /// Reads the last xdata value that the DTDSDATA application stored on an object. The handle
        /// string is parsed as hex, so "100" resolves to object 0x100 (256). The object must carry
        /// xdata for that application, or the array conversion has nothing to read. The transaction
        /// is disposed without a commit, which is fine because it only reads.
        /// </summary>
        private static string LastXDataText(Database db, string handle)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                TypedValue[] values = tr.GetObject(HostSession.Id(Convert.ToInt64(handle, 16)), OpenMode.ForRead).GetXDataForApplication("DTDSDATA").AsArray();
                return values.Last().Value.ToString();
            }
        }

        /// <summary>
        /// Opening the drawing in the session constructor is enough to run the load. No command is
        /// needed before checking the banner, the version and the labels drawn by the first regen.
        /// </summary>
        [Fact]
        public void LoadRegistersTheOverrulesAndNotesTheVersion()
        {
            using (var s = new HostSession("sample.dxf"))
            {
                Assert.Contains("SolteNo - Active...", s.Output);
                Assert.Equal(AcadVersionEnum.Version2023, AcUtilities.AcadVersion);
                // The regen at load draws the fitting's size label and the structure part's tag
                // through the overrules.
                Assert.Contains("TEXT \"24 x 12\"", s.Output);
                Assert.Contains("TEXT \"ANGLE 1-1/2X1-1/2X1/4\"", s.Output);
            }
        }

        [Fact]
        public void DTLabelsTurnsTheFittingLabelsOffAndOn()
        {
            using (var s = new HostSession("sample.dxf"))
            {
                // DTLabels is a toggle. The REGEN that follows each call makes the new state
                // visible, so the first pair disables the labels and the second pair enables them
                // again.
                string off = s.Run("DTLabels", "REGEN");
                Assert.Contains("SyroDex Labels Disabled", off);
                Assert.DoesNotContain("24 x 12", off);
                // Only the fitting overrule is removed: the part's label stays.
                Assert.Contains("ANGLE 1-1/2X1-1/2X1/4", off);
                string on = s.Run("DTLabels", "REGEN");
                Assert.Contains("SyroDex Labels Enabled", on);
                Assert.Contains("TEXT \"24 x 12\"", on);
            }
        }

        [Fact]
        public void DTRegisterWritesTheAutoloadEntryAndDTUnRegisterRemovesIt()
        {
            // The key is built from the host's per-user product root and later opened under
            // HKEY_CURRENT_USER.
            string key = HostApplicationServices.Current.UserRegistryProductRootKey + @"\Applications\SolteNo";
            using (var s = new HostSession(null))
            {
                // Unregistering first makes the test start without an entry, whatever an earlier
                // run left behind.
                s.Run("DTUnRegister");
                Assert.Contains("SyroDex Enabler Registered For Autoload", s.Run("DTRegister"));
                using (RegistryKey entry = Registry.CurrentUser.OpenSubKey(key))
                {
                    Assert.Equal("SolteNo", entry.GetValue("DESCRIPTION"));
                    // The numeric values are compared as boxed integers, so they must be stored as
                    // DWORDs; a string "2" would not be equal.
                    Assert.Equal(2, entry.GetValue("LOADCTRLS"));
                    Assert.Equal(typeof(Loader).Assembly.Location, entry.GetValue("LOADER"));
                    Assert.Equal(1, entry.GetValue("MANAGED"));
                }
                // A second DTRegister finds the existing key and reports it instead of writing it
                // again.
                Assert.Contains("Already Registered", s.Run("DTRegister"));

                Assert.Contains("SyroDex Enabler UnRegistered From Autoload", s.Run("DTUnRegister"));
                Assert.Null(Registry.CurrentUser.OpenSubKey(key));
                // Not registered: nothing to remove, the same answer.
                Assert.Contains("SyroDex Enabler UnRegistered From Autoload", s.Run("DTUnRegister"));
            }
        }

        [Fact]
        public void ActivatingADocumentGivesFittingsWithoutAnIdOne()
        {
            using (var s = new HostSession(null))
            {
                // Opening through the command activates the new document, and that activation
                // event assigns the ids.
                s.Run("OPEN " + HostSession.Data("sample.dxf"));
                Document doc = Application.DocumentManager.MdiActiveDocument;
                string id = LastXDataText(doc.Database, "100");
                Assert.Matches("^DTID[0-9]{12}$", id);
                Assert.Contains(id, s.Run("LIST 100"));

                // Activated again: the fitting keeps its id, and no second one is added.
                int count = HostSession.Id(0x100).GetObject(OpenMode.ForRead).XData.AsArray().Length;
                // Assigning the already active document raises activation a second time.
                Application.DocumentManager.MdiActiveDocument = doc;
                Assert.Equal(id, LastXDataText(doc.Database, "100"));
                Assert.Equal(count, HostSession.Id(0x100).GetObject(OpenMode.ForRead).XData.AsArray().Length);
            }
        }

        [Fact]
        public void ANewDocumentLoadsItsDrawingSettings()
        {
            using (var s = new HostSession(null))
            {
                // A new empty drawing has no settings: the getters give their defaults.
                Assert.Equal(-1.0, UserData.GetDouble("TextHeight48", -1.0));
                s.Run("OPEN " + HostSession.Data("sample.dxf"));
                Assert.Equal(4.0, UserData.GetDouble("TextHeight48", -1.0));
                Assert.True(UserData.GetBoolean("DUALELEV", false));
            }
        }

        [Fact]
        public void ALayerChangeFlagsTheLayerList()
        {
            using (var s = new HostSession("sample.dxf"))
            {
                Database db = Application.DocumentManager.MdiActiveDocument.Database;
                // The flag is static and may already be true from the load or an earlier test, so
                // it is cleared first.
                LayerUtilities.UpdateLayerListFlag = false;
                s.Run("MOVE 100 1,0,0");
                // Moving an entity does not set the flag; only the layer change committed below
                // does.
                Assert.False(LayerUtilities.UpdateLayerListFlag);
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                    var layer = (LayerTableRecord)tr.GetObject(layers["SAMPDUCT"], OpenMode.ForWrite);
                    layer.IsOff = true;
                    tr.Commit();
                }
                Assert.True(LayerUtilities.UpdateLayerListFlag);
            }
        }

        [Fact]
        public void PlottingRotatedKeepsLabelsUpright()
        {
            using (var s = new HostSession("sample.dxf"))
            {
                string turned = s.Run("PLOT 90");
                Assert.Equal(PlotRotation.Degrees090, Loader.rotation);
                // The text direction is turned against the paper rotation so the label reads
                // upright once the sheet is turned. For 90 degrees, (1,0,0) becomes (0,-1,0); for
                // 270 degrees, it becomes (0,1,0).
                Assert.Matches("TEXT \"14Ø\" at [^ ]+ h=4 dir=\\(0,-1,0\\)", turned);
                string level = s.Run("PLOT 0");
                Assert.Matches("TEXT \"14Ø\" at [^ ]+ h=4 dir=\\(1,0,0\\)", level);
                string quarters = s.Run("PLOT 270");
                Assert.Matches("TEXT \"14Ø\" at [^ ]+ h=4 dir=\\(0,1,0\\)", quarters);
                // On screen the rotation of the last plot is not applied.
                s.Run("PLOT 90");
                // The regen draws with direction (1,0,0) even though Loader.rotation still holds
                // the 90-degree value.
                Assert.Contains("dir=(1,0,0)", s.Run("REGEN"));
            }
        }

        [Fact]
        public void MovingAnMepDuctMovesItsXDataPoints()
        {
            using (var s = new HostSession("mep.dxf"))
            {
                // Both objects are moved by 10 along x. The data point that went from x=1 to x=11
                // followed its entity, while the (1,2,3) point stayed where it was.
                string list = s.Run("MOVE A0 10,0,0", "MOVE A1 10,0,0", "LIST");
                // The duct's data point moves with it; another MEP class is moved without it.
                Assert.Contains("(1011 (11,2,3))", list);
                Assert.Contains("(1011 (1,2,3))", list);
            }
        }
    }
}
