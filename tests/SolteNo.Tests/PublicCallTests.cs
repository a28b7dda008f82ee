/*
 * Calls the add-in's public entry points directly from xUnit facts, each inside a HostSession that
 * opens a drawing (a sample file, or none when given null), queues answers for the editor's
 * prompts and captures what the editor prints. Small helpers add entities to the current space in
 * their own committed transaction, open objects for read and build rectangular fitting data with
 * its ends, so each fact can set up state, make one call and then check the drawing, the captured
 * text or the data read back. Some facts change state that lives outside the session (the host's
 * support paths, the idle listener, the refresh queue, the static stopwatch and the document's
 * user data), and the support path and idle listener are undone in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using SolteNo.AutoCADClasses;
using SolteNo.BlockUtilities;
using SolteNo.CoreClasses;
using SolteNo.DrawOverrules;
using SolteNo.Enumerations;
using SolteNo.StructureKit.Parts;
using SolteNo.SyroDexClasses;
using SolteNo.Utilities;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SolteNo.Tests
{
    /// <summary>
    /// The public calls no command reaches, made as a caller makes them inside the host's session:
    /// block import, insulation and access-area solids, the fitting data writers, drawing
    /// settings, regen, idle refresh, timing, file lookup and part stamps.
    /// </summary>
    public class PublicCallTests
    {
        /// <summary>
        /// Read afresh on every access rather than kept, so it follows whichever document is
        /// active, such as the drawing opened by the OPEN command in the file lookup fact.
        /// </summary>
        private static Database Db { get { return Application.DocumentManager.MdiActiveDocument.Database; } }

        /// <summary>
        /// Adds the entity to the current space, not always model space, and commits at once. The
        /// entity must not already belong to a database. After the commit it is closed, so callers
        /// reach it again only through the returned id.
        /// </summary>
        private static ObjectId Append(Entity entity)
        {
            using (Transaction tr = Db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(Db.CurrentSpaceId, OpenMode.ForWrite);
                ObjectId id = space.AppendEntity(entity);
                // Registering the new entity with the transaction is what lets the commit keep it.
                tr.AddNewlyCreatedDBObject(entity, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>
        /// Opens through the database's current top transaction rather than one started here. The
        /// cast throws if the id names an object of another type.
        /// </summary>
        private static T Open<T>(ObjectId id) where T : DBObject
        {
            return (T)id.GetObject(OpenMode.ForRead);
        }

        /// <summary>
        /// Each end is rectangular, automatic in type, bidirectional, at the origin facing +X with
        /// +Z up, of undefined sex, with both trailing numbers 0 and no linked object, so only the
        /// index, width and depth differ between ends.
        /// </summary>
        private static DtConnection RectEnd(int index, double width, double depth)
        {
            return new DtConnection(index, DtConnection.DuctConnectionContext.Rectangular, DtConnection.DuctConnectionType.Auto, width, depth,
                Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis, DtConnection.DuctConnectionSex.Undefined, 0, 0, ObjectId.Null, DtConnection.DuctConnectionDirection.Bidirectional);
        }

        // A rectangular fitting's data as the duct-design program hands it over.
        private static DtObject RectFitting(ObjectType type, Point3d location, params DtConnection[] ends)
        {
            // The bounds are a block at the location along the unit axes, and the layer is layer 0
            // of the active drawing, so this helper needs a running host session.
            var dt = new DtObject(DtObject.DtObjectContext.Fitting)
            {
                ObjectName = type.ToString(),
                ObjectType = type,
                Location = location,
                Direction = Vector3d.XAxis,
                Normal = Vector3d.ZAxis,
                Bounds = new BoundBlock3d(location, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis),
                LayerId = SymbolUtilityServices.GetLayerZeroId(Db),
            };
            // Ends are keyed by their ConnIndex, which is the key the facts use later as
            // Connections[1] and Connections[2].
            foreach (DtConnection end in ends) { dt.Connections.Add(end.ConnIndex, end); }
            return dt;
        }

        [Fact]
        public void ImportedBlockIsPlacedAndTurnedAtTheJigPointsWithItsAttribute()
        {
            // The Single lookup below relies on the import adding exactly one reference to the
            // current space of a session started with no drawing.
            using (var s = new HostSession(null))
            {
                // The TAG value, the insertion point, then a point straight up for 90°.
                s.Answer("V-1", "10,5,0", "10,15,0");
                // The name is asked for in lower case and the reference comes back named "VAV", so
                // the block is found regardless of case. The queued answers are consumed in order
                // by the TAG prompt and the jig's two points.
                BlockImport.ImportBlockFromExternalDrawing(HostSession.Data("blocks.dxf"), "vav", true);

                var br = Open<BlockTableRecord>(Db.CurrentSpaceId).Cast<ObjectId>().Select(id => id.GetObject(OpenMode.ForRead)).OfType<BlockReference>().Single();
                Assert.Equal("VAV", br.Name);
                Assert.True(br.Position.IsEqualTo(new Point3d(10, 5, 0)));
                // From (10,5,0) toward (10,15,0) points along +Y, an angle of π/2, compared to six
                // decimals.
                Assert.Equal(Math.PI / 2, br.Rotation, 6);
                // Only the attribute that is not constant is made and asked for, turned with the
                // reference: (0,3) in the block lands at (7,5).
                var tag = Open<AttributeReference>(br.AttributeCollection.Cast<ObjectId>().Single());
                Assert.Equal("TAG", tag.Tag);
                Assert.Equal("V-1", tag.TextString);
                // Traced: (0,3) turned by 90° becomes (-3,0), and added to the insertion point
                // (10,5) it gives (7,5).
                Assert.True(tag.Position.IsEqualTo(new Point3d(7, 5, 0)), tag.Position.ToString());

                // Imported again: the definition is replaced, and the first reference still
                // draws its box beside the second one.
                s.Answer("V-2", "30,5,0", "40,5,0");
                BlockImport.ImportBlockFromExternalDrawing(HostSession.Data("blocks.dxf"), "VAV", true);
                // Counts the trimmed lines of REGEN output that begin "POLYLINE (". Exactly two
                // are expected, one for each reference.
                Assert.Equal(2, s.Run("REGEN").Split('\n').Count(l => l.Trim().StartsWith("POLYLINE (")));
            }
        }

        [Fact]
        public void BlockImportCancelledOrMissingLeavesNothingInModelSpace()
        {
            using (var s = new HostSession(null))
            {
                // The TAG value, then Escape at the insertion point: the reference and its
                // attribute are taken back.
                s.Answer("V-1", "");
                BlockImport.ImportBlockFromExternalDrawing(HostSession.Data("blocks.dxf"), "VAV", true);
                // The attribute text would appear in the REGEN output if the attribute had
                // survived the cancelled jig.
                Assert.DoesNotContain("V-1", s.Run("REGEN"));
                // Neither failure throws. Each writes its message to the session output, which is
                // checked below.
                BlockImport.ImportBlockFromExternalDrawing(HostSession.Data("blocks.dxf"), "NOPE", false);
                BlockImport.ImportBlockFromExternalDrawing(HostSession.Data("missing.dxf"), "VAV", false);
                Assert.Contains("Block \"NOPE\" not found.", s.Output);
                Assert.Contains("Error reading block source drawing...", s.Output);
                // The current space must hold no entities at all after the three calls, so no
                // failure leaves a partial reference behind.
                Assert.Empty(Open<BlockTableRecord>(Db.CurrentSpaceId).Cast<ObjectId>());
            }
        }

        // The insulation, 1 thick, of a rectangular fitting at (100,0,50) with the dimensions
        // given (those left out are 0), drawn on a viewport draw: what was drawn.
        private static string[] Insulated(ObjectType type, Action<DtObject.DimsBase> dims, params DtConnection[] ends)
        {
            // The fitting is placed at (100,0,50) so the corners of the insulation box can be
            // checked against that point.
            DtObject dt = RectFitting(type, new Point3d(100, 0, 50), ends);
            dims(dt.Dims);
            // The caller's delegate fills in the dimensions first, and Reset then runs on them
            // before anything is drawn.
            dt.Dims.Reset();
            // The thickness is stored as the text "1", because the property values are strings.
            dt.Props["InsulationThickness"] = "1";
            // A fresh logging viewport draw is made for each call, so the result holds only this
            // fitting's drawing. A new empty Line is passed as the third argument.
            var vd = new ViewportDraw();
            Insulation.Draw(dt, vd, new Line());
            // The fitting's own sizes are left as they were.
            Assert.Equal(10, dt.Connections[1].Depth);
            // Log entries are trimmed so that facts can compare exact text without the
            // indentation.
            return vd.Log.Select(l => l.Trim()).ToArray();
        }

        [Fact]
        public void InsulationAroundARadiusElbowIsDrawnThickerByTheInsulation()
        {
            using (new HostSession(null))
            {
                // A 90° elbow 12 wide, 10 deep into 8 deep, inner radius 6.
                string[] drawn = Insulated(ObjectType.Rect_Elbow_Radius, d => { d.Radius1 = 6; d.Angle1 = 90; }, RectEnd(1, 12, 10), RectEnd(2, 12, 8));
                // 14 wide round an inner radius of 5.5 (outer 19.5), 12 deep, at the fitting's
                // location; dotted, colour 211.
                Assert.Equal("ENTITY Solid3d [layer=0 ltype=DOT2 color=211]", drawn[0]);
                // Z runs from 44 to 56 because the first end's depth of 10, plus 1 on each side,
                // is 12, centred on the fitting's height of 50. X and Y each span 19.5, the outer
                // radius, with X starting at the location's 100.
                Assert.StartsWith("SOLID3D box (100,-12.5,44) (119.5,7,56)", drawn[1]);
            }
        }

        [Fact]
        public void InsulationIsBuiltForOffsetsParkerElbowsYBranchesAndTees()
        {
            using (new HostSession(null))
            {
                // Each helper call also asserts that the first end's depth is still 10, so that
                // check runs for all four shapes before the loop does.
                var drawn = new[]
                {
                    Insulated(ObjectType.Rect_Offest_Radius, d => { d.OffsetRight1 = 6; d.Straight1 = 2; d.Straight2 = 2; d.Length1 = 24; }, RectEnd(1, 12, 10), RectEnd(2, 12, 10)),
                    Insulated(ObjectType.Rect_Parker, d => { d.Straight1 = 2; d.Straight2 = 2; d.Length1 = 24; }, RectEnd(1, 12, 10), RectEnd(2, 12, 10)),
                    Insulated(ObjectType.Rect_YBranch, d => { d.Radius1 = 6; d.Angle1 = 45; d.Straight1 = 2; d.Straight2 = 2; d.Straight3 = 2; d.OffsetBottom1 = 2; d.OffsetLeft2 = 12; d.Length1 = 24; }, RectEnd(1, 24, 10), RectEnd(2, 12, 8), RectEnd(3, 12, 10)),
                    Insulated(ObjectType.Rect_Tee_Radius, d => { d.Radius1 = 6; d.Radius2 = 6; d.Angle1 = 90; d.Angle2 = 90; d.Straight1 = 2; d.Straight2 = 2; d.Straight3 = 2; d.Straight4 = 2; d.OffsetBottom1 = 2; d.Length1 = 24; }, RectEnd(1, 24, 10), RectEnd(2, 12, 8), RectEnd(3, 12, 10)),
                };
                // Each is a solid 12 deep round the fitting's 10, from its location on.
                foreach (string[] d in drawn)
                {
                    // The pattern fixes only the start x of 100 and the z range of 44 to 56 (10
                    // plus 1 on each side, centred on 50). The other corner values differ by
                    // shape, so they are matched as any decimal.
                    Assert.Matches(@"^SOLID3D box \(100,-?[\d.]+,44\) \([\d.]+,[\d.]+,56\)", d[1]);
                }
            }
        }

        [Fact]
        public void AccessAreaSolidSpansTheZoneDownToItsBottom()
        {
            using (new HostSession(null))
            {
                // Location is 10 above BottomLocation, which gives the height. With Length 36
                // along X and Width 24 along Y, the solid fills (0,0,0) to (36,24,10).
                var area = new AccessArea { Length = 36, Width = 24, Location = new Point3d(0, 0, 10), BottomLocation = Point3d.Origin };
                Extents3d e = area.CreateSolid().GeometricExtents;
                Assert.True(e.MinPoint.IsEqualTo(Point3d.Origin) && e.MaxPoint.IsEqualTo(new Point3d(36, 24, 10)), e.ToString());

                // With no height the preview is still a solid, a sliver 0.001 thick.
                area.BottomLocation = area.Location;
                e = area.CreatePreviewSolid().GeometricExtents;
                // The thickness is compared to nine decimals, so the sliver must be 0.001 to that
                // precision.
                Assert.Equal(0.001, e.MaxPoint.Z - e.MinPoint.Z, 9);
            }
        }

        [Fact]
        public void FittingDataWrittenOnANewEntityIsReadBack()
        {
            using (new HostSession(null))
            {
                ObjectId id = Append(new Line(Point3d.Origin, new Point3d(24, 0, 0)));
                DtObject dt = RectFitting(ObjectType.Rect_Elbow_Radius, new Point3d(1, 2, 3), RectEnd(1, 12, 10), RectEnd(2, 12, 8));
                dt.ObjId = id;
                dt.Props["InsulationThickness"] = "1.5";
                dt.HiddenProps.Add("Source", "DT");
                dt.Dims.Radius1 = 6;
                dt.Dims.Option1 = false;
                dt.ObjectsLayerName = "SAMPDUCT";

                // Five separate writers store the core data, the properties, the hidden
                // properties, the dimensions and the layer name. Each returns true on success, and
                // all must succeed before the data is read back.
                Assert.True(dt.UpdateXDataNoTrans());
                Assert.True(dt.UpdateProps());
                Assert.True(dt.UpdateHiddenProps());
                Assert.True(dt.UpdateDims());
                Assert.True(dt.UpdateLayerable());

                // The data is read back through the utility rather than taken from dt, so every
                // value checked has made a round trip through the entity.
                DtObject back = DtFittingUtilities.GetDtObject(id);
                Assert.Equal(ObjectType.Rect_Elbow_Radius, back.ObjectType);
                Assert.Equal(DtObject.DtObjectContext.Fitting, back.ObjectContext);
                Assert.Equal(new Point3d(1, 2, 3), back.Location);
                Assert.Equal(new[] { 12.0, 12.0 }, back.Connections.Values.Select(c => c.Width));
                Assert.Equal(8, back.Connections[2].Depth);
                Assert.Equal("1.5", back.Props["InsulationThickness"]);
                Assert.Equal("DT", back.HiddenProps["Source"]);
                Assert.Equal(6, back.Dims.Radius1);
                Assert.False(back.Dims.Option1);
                // Radius2 was never set and reads back as NaN, so an unset dimension stays
                // distinct from zero.
                Assert.True(double.IsNaN(back.Dims.Radius2));
                // Equals holds even though Radius2 is NaN on both sides, so two unset dimensions
                // compare as equal.
                Assert.True(back.Dims.Equals(dt.Dims));
                // A dimension set on one side only is a difference.
                back.Dims.Radius2 = 4;
                Assert.False(back.Dims.Equals(dt.Dims));
                Assert.Equal("SAMPDUCT", back.ObjectsLayerName);
                // No access group or solids were written, so the read-back reports no access data.
                Assert.False(back.HasAccessData);
            }
        }

        [Fact]
        public void FittingDataWrittenOverExistingDataReplacesIt()
        {
            // The sample drawing already holds fitting data on the entity that
            // HostSession.Id(0x100) gives. It is read first, so the writes below change an
            // existing record.
            using (new HostSession("sample.dxf"))
            {
                DtObject dt = DtFittingUtilities.GetDtObject(HostSession.Id(0x100));
                dt.Props["PieceNumber"] = "7";
                dt.Dims.Straight1 = 3;
                // Labels_Top is indexed by label name. CONN1 comes from the labels already stored
                // in the sample.
                SyncLabel conn1 = dt.Labels_Top["CONN1"];
                conn1.TextOn = false;
                conn1.TextPoint = new Point2d(40, 8);
                conn1.AlternateTextValue = "10";
                // An access zone: its group and its solid.
                using (Transaction tr = Db.TransactionManager.StartTransaction())
                {
                    var nod = (DBDictionary)tr.GetObject(Db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                    var group = new Group();
                    // The group is stored in the named objects dictionary under a fixed key, so it
                    // has an owner before its id is recorded on the fitting.
                    nod.SetAt("ACCESS-GROUP", group);
                    tr.AddNewlyCreatedDBObject(group, true);
                    dt.AccessGroupId = group.ObjectId;
                    tr.Commit();
                }
                // A default AccessArea's solid is appended and its id recorded. On read-back only
                // the id is checked.
                dt.AccessSolidIdCollection.Add(Append(new AccessArea().CreateSolid()));

                Assert.True(dt.UpdateProps());
                Assert.True(dt.UpdateDims());
                Assert.True(dt.UpdateLabelsNoTrans());
                Assert.True(dt.UpdateAccessData());
                // The XData, on the entity as the caller has it open, with a new id appended.
                dt.Location = new Point3d(0, 0, 120);
                using (Transaction tr = Db.TransactionManager.StartTransaction())
                {
                    // Here the entity is opened for read in the caller's own transaction and
                    // passed in with true as the second argument.
                    Assert.True(dt.UpdateXDataNoTrans((Entity)tr.GetObject(HostSession.Id(0x100), OpenMode.ForRead), true));
                    tr.Commit();
                }
                // The visible top labels (with the view's on/off entry), CONN1 now off.
                Assert.Equal(new[] { "CONN2", "ELEVATION", "NUMBER", "OVERRIDES" }, dt.GetVisibleLabels().Select(l => l.LabelName).OrderBy(n => n));

                DtObject back = DtFittingUtilities.GetDtObject(HostSession.Id(0x100));
                Assert.Equal(new Point3d(0, 0, 120), back.Location);
                Assert.Equal(2, back.Connections.Count);
                Assert.StartsWith("DTID", back.DtId.ToString());
                Assert.Equal("7", back.Props["PieceNumber"]);
                Assert.Equal(3, back.Dims.Straight1);
                // Straight2 was not changed here, so 2 is the value already in the sample, kept
                // through the dimension update.
                Assert.Equal(2, back.Dims.Straight2);
                SyncLabel conn1Back = back.Labels_Top["CONN1"];
                Assert.False(conn1Back.TextOn);
                Assert.Equal(new Point2d(40, 8), conn1Back.TextPoint);
                Assert.Equal("10", conn1Back.AlternateTextValue);
                Assert.True(back.HasAccessData);
                Assert.Equal(dt.AccessGroupId, back.AccessGroupId);
                // Exactly one solid id comes back, and it is the one appended above.
                Assert.Equal(dt.AccessSolidIdCollection[0], back.AccessSolidIdCollection.Cast<ObjectId>().Single());

                // Cleared labels are not written: the update fails and the stored ones stay.
                dt.ClearLabels();
                Assert.False(dt.UpdateLabelsNoTrans());
                // The data is read fresh from the entity, so the false TextOn must be the one
                // written earlier.
                Assert.False(DtFittingUtilities.GetDtObject(HostSession.Id(0x100)).Labels_Top["CONN1"].TextOn);
            }
        }

        [Fact]
        public void DrawingSettingsSetInTheDrawingAreWhatTheSettingsGive()
        {
            using (new HostSession(null))
            {
                using (Transaction tr = Db.TransactionManager.StartTransaction())
                {
                    var nod = (DBDictionary)tr.GetObject(Db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                    var standards = new DBDictionary();
                    // The empty drawing has no settings dictionary, so the fact creates one under
                    // GNOD.DtDictionaryName in the named objects dictionary.
                    nod.SetAt(GNOD.DtDictionaryName, standards);
                    tr.AddNewlyCreatedDBObject(standards, true);
                    // Each setter takes the stored key, the value and, as its last argument, the
                    // user-data name the value is read back by. For example, BOTTOMPREFIX-TEXT is
                    // read as ElevBottomPrefix.
                    Assert.True(GNOD.SetString(tr, standards, "BOTTOMPREFIX-TEXT", "BOT+", "ElevBottomPrefix"));
                    Assert.True(GNOD.SetDouble(tr, standards, "VANE-SPACING", 3.0, "VANE-SPACING"));
                    Assert.True(GNOD.SetBoolean(tr, standards, "ROUNDPIPELABELINCHES", false, "LenDispInchesRound"));
                    Assert.True(GNOD.SetBoolean(tr, standards, "ELEVATION-USEELEVLAYER", true, "ELEVATION-USEELEVLAYER"));
                    tr.Commit();
                }
                // These values are read straight after the commit with no refresh in between, so
                // the setters update user data as well as the dictionary.
                Assert.Equal("BOT+", UserData.GetString("ElevBottomPrefix", "B"));
                Assert.Equal(3.0, UserData.GetDouble("VANE-SPACING", 2.5));

                // Loaded again from the drawing, as for a new document.
                Application.DocumentManager.MdiActiveDocument.UserData.Clear();
                Assert.True(UserData.RefreshCurrentDocUserData());
                // Reloaded from the drawing, the prefix reads "BOT" rather than the "BOT+" that
                // the setter placed in user data.
                Assert.Equal("BOT", UserData.GetString("ElevBottomPrefix", "B"));
                Assert.Equal(3.0, UserData.GetDouble("VANE-SPACING", 2.5));
                // The defaults given are the opposite of the stored booleans, so a passing check
                // shows the stored values were read.
                Assert.False(UserData.GetBoolean("LenDispInchesRound", true));
                Assert.True(UserData.GetBoolean("ELEVATION-USEELEVLAYER", false));
            }
        }

        [Fact]
        public void DrawingSettingsKeepOrReplaceAValueAndFallBackToDefaults()
        {
            using (new HostSession("sample.dxf"))
            {
                using (Transaction tr = Db.TransactionManager.StartTransaction())
                {
                    var nod = (DBDictionary)tr.GetObject(Db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    // The sample drawing already has the settings dictionary, so it is looked up
                    // by name instead of created.
                    var standards = (DBDictionary)tr.GetObject(nod[GNOD.DtDictionaryName], OpenMode.ForWrite);
                    // The same value is no change; another overwrites the one in the drawing.
                    Assert.False(GNOD.SetString(tr, standards, "DT-UI-STANDARD", "IMPERIAL"));
                    Assert.False(GNOD.SetDouble(tr, standards, "DUCTTEXT-HEIGHT48", 4.0));
                    Assert.True(GNOD.SetDouble(tr, standards, "DUCTTEXT-HEIGHT48", 6.0));
                    tr.Commit();
                }
                UserData.RefreshCurrentDocUserData();
                // DUCTTEXT-HEIGHT48 is read back under the name TextHeight48, and the refresh
                // supplies 6 rather than the caller's default of 4.
                Assert.Equal(6.0, UserData.GetDouble("TextHeight48", 4.0));
                // The drawing's settings lack these: the refresh gives the standard ones.
                Assert.Equal(2.5, UserData.GetDouble("VANE-SPACING", 0));
                Assert.Equal("B", UserData.GetString("ElevBottomPrefix", ""));
                // A name no setting has gives the caller's default.
                Assert.Equal(7.0, UserData.GetDouble("NO-SUCH-SETTING", 7.0));
            }
        }

        [Fact]
        public void RegenLabelsRedrawsTheFittingAndThePart()
        {
            using (var s = new HostSession("sample.dxf"))
            {
                // Output is captured from this point on, so only what the regen draws is checked.
                int start = s.Output.Length;
                RegenLabels.StartRegen();
                string drawn = s.Output.Substring(start);
                // The fitting's size text and the part's description text must both appear among
                // the output the regen produces.
                Assert.Contains("TEXT \"24 x 12\"", drawn);
                Assert.Contains("TEXT \"ANGLE 1-1/2X1-1/2X1/4\"", drawn);
            }
        }

        [Fact]
        public void QueuedEntitiesAreRefreshedAtTheNextIdle()
        {
            using (var s = new HostSession("sample.dxf"))
            {
                int refreshed = 0;
                // Counts modifications of this one entity only. The handler stays attached for the
                // rest of the session.
                Db.ObjectModified += (sender, e) => { if (e.DBObject.ObjectId == HostSession.Id(0x100)) { refreshed++; } };
                ObjectId erased = Append(new Line());
                using (Transaction tr = Db.TransactionManager.StartTransaction())
                {
                    // The line is erased in a second transaction, so its id still exists but names
                    // an erased object.
                    tr.GetObject(erased, OpenMode.ForWrite).Erase();
                    tr.Commit();
                }
                // An erased entity first in the queue does not stop the others.
                LabelRefreshHelper.ObjectsToRefreshGraphics.Add(erased);
                LabelRefreshHelper.ObjectsToRefreshGraphics.Add(HostSession.Id(0x100));
                // The listener is attached after the queue is filled. The zero count checked
                // before the command shows that nothing is refreshed until the editor goes idle.
                Loader.AddApplicationIdleEventListener();
                try
                {
                    Assert.Equal(0, refreshed);
                    // Running a command lets the session reach idle. Afterwards the entity has
                    // been modified once, and the queue has been emptied, the erased id included.
                    s.Run("LIST 100");
                    Assert.Equal(1, refreshed);
                    Assert.Empty(LabelRefreshHelper.ObjectsToRefreshGraphics);
                }
                finally
                {
                    // Detached in finally so that a failed assertion does not leave the listener
                    // running into later facts.
                    Loader.RemoveApplicationIdleEventListener();
                }
            }
        }

        [Fact]
        public void StopwatchStopsOnceAtTheEditorsNextQuietPoint()
        {
            using (var s = new HostSession("sample.dxf"))
            {
                // The watch is reached through the type, so its running state and totals carry
                // over between facts in the same process.
                TimeTesting.StartStopWatch("regen");
                Assert.True(TimeTesting.Watch.IsRunning);
                s.Run("REGEN");
                // The first REGEN brings the editor to a quiet point, and that stops the watch.
                Assert.False(TimeTesting.Watch.IsRunning);
                double total = TimeTesting.TotalMilliseconds;
                Assert.True(total > 0);
                s.Run("REGEN");
                // The total is unchanged after a second REGEN, so the watch stops only once for
                // each start.
                Assert.Equal(total, TimeTesting.TotalMilliseconds);
                Assert.Equal("regen", TimeTesting.Description);
            }
        }

        [Fact]
        public void LocateFileLooksBesideTheDrawingThenUpThenOnTheSupportPath()
        {
            // A unique temp folder for each run keeps repeated runs from sharing files. The outer
            // finally deletes it whatever happens.
            string root = Path.Combine(Path.GetTempPath(), "solteno-locate-" + Guid.NewGuid().ToString("N"));
            string folder = Path.Combine(root, "job", "sheets");
            string support = Path.Combine(root, "support");
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(support);
            // The layout is root/job/sheets holding the drawing and here.txt, root/job holding
            // up.txt, and root/support holding shared.txt, with one file for each stage of the
            // search.
            File.Copy(HostSession.Data("blocks.dxf"), Path.Combine(folder, "plan.dxf"));
            File.WriteAllText(Path.Combine(folder, "here.txt"), "");
            File.WriteAllText(Path.Combine(root, "job", "up.txt"), "");
            File.WriteAllText(Path.Combine(support, "shared.txt"), "");
            try
            {
                using (var s = new HostSession(null))
                {
                    // The drawing is opened from the sheets folder, so its path gives the folder
                    // where the search starts.
                    s.Run("OPEN " + Path.Combine(folder, "plan.dxf"));
                    // Adding to the host's support paths changes state shared beyond this session,
                    // hence the removal in the inner finally.
                    HostApplicationServices.Current.SupportPaths.Add(support);
                    try
                    {
                        // With both flags false and a limit of 0, the file beside the drawing is
                        // still found. With the first flag true and a limit of 3, up.txt one level
                        // up is found. The support folder is reached with both flags true.
                        Assert.Equal(Path.Combine(folder, "here.txt"), FileUtilities.LocateFile(Db, "here.txt", false, false, "", 0));
                        Assert.Equal(Path.Combine(root, "job", "up.txt"), FileUtilities.LocateFile(Db, "up.txt", true, false, "", 3));
                        Assert.Equal(Path.Combine(support, "shared.txt"), FileUtilities.LocateFile(Db, "shared.txt", true, true, "", 3));
                        // Not searched for, or nowhere: the name as given.
                        Assert.Equal("up.txt", FileUtilities.LocateFile(Db, "up.txt", false, true, "", 3));
                        Assert.Equal("none.txt", FileUtilities.LocateFile(Db, "none.txt", true, true, "", 3));
                    }
                    finally
                    {
                        HostApplicationServices.Current.SupportPaths.Remove(support);
                    }
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void SetPartPropsMarksAHangerAndItsPartsDesigned()
        {
            using (new HostSession(null))
            {
                // A hanger with one arm, one lower rod and one upper rod, so the stamp can be
                // checked on the parent and on each kind of child.
                var hanger = new Hanger();
                hanger.Arms.Add(new Angle());
                hanger.Lowers.Add(new Rod());
                hanger.Uppers.Add(new Rod());
                // A single call stamps the hanger and each part in its Arms, Lowers and Uppers
                // lists here.
                SharedUtilities.SetPartProps(hanger);

                Version v = typeof(Loader).Assembly.GetName().Version;
                // The expected version is major and minor, with the minor padded to two digits.
                // For example, version 3.5 gives "3.05".
                string version = v.Major + "." + v.Minor.ToString().PadLeft(2, '0');
                // The stamp joins today's short date, the version prefixed with "v" and the
                // current user name, with spaces between them.
                string stamp = DateTime.Today.ToShortDateString() + " v" + version + " " + Environment.UserName;
                // All four parts must carry the same status, both dates and the version.
                foreach (Part3d part in new Part3d[] { hanger, hanger.Arms[0], hanger.Lowers[0], hanger.Uppers[0] })
                {
                    Assert.Equal("Designed", part.Props["Status"]);
                    Assert.Equal(stamp, part.Props["StatusDate"]);
                    Assert.Equal(stamp, part.Props["DrawDate"]);
                    Assert.Equal(version, part.Props["Version"]);
                }
            }
        }
    }
}
