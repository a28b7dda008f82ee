/*
 * Builds structure parts in a scripted host session, writes them to the drawing, reads them back
 * and checks that nothing was lost. It also checks what a REGEN draws for the parts and their
 * labels. Label placement is driven by HostSession.Answer, which queues picked points that the
 * next LabelUtil jig consumes. ReadBack and AssertSame support every test, and BuildLabelledParts
 * builds the same scene that the DXF comparison test expects to find in parts.dxf. ElevationOffset
 * is stored in the drawing, so each session starts from that drawing's own value.
 */
using System;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.Enumerations;
using SolteNo.StructureKit;
using SolteNo.StructureKit.Parts;
using SolteNo.SyroDexClasses;
using Xunit;

namespace SolteNo.Tests
{
    /// <summary>
    /// Structure parts built into the host's drawing as a caller builds them, stored, read back,
    /// labelled with the jigs answered from the host's input, and drawn by the overrule on REGEN.
    /// </summary>
    public class StructurePartTests
    {
        /// <summary>
        /// Rebuilds a Part3d from the entity stored under the id, using EntityIO, the same route a
        /// caller takes to load a part from the drawing.
        /// </summary>
        private static Part3d ReadBack(ObjectId id)
        {
            // An open-close transaction is enough because the entity is only read.
            using (var tr = id.Database.TransactionManager.StartOpenCloseTransaction())
            {
                return EntityIO.EntityToPart((Entity)tr.GetObject(id, OpenMode.ForRead));
            }
        }

        /// <summary>
        /// Compares type, placement vectors, props and dims. Props and dims are sorted by key
        /// first, so entries stored in a different order still compare equal.
        /// </summary>
        private static void AssertSame(Part3d expected, Part3d actual)
        {
            Assert.Equal(expected.GetType(), actual.GetType());
            Assert.Equal(expected.Location, actual.Location);
            Assert.Equal(expected.Direction, actual.Direction);
            Assert.Equal(expected.Normal, actual.Normal);
            Assert.Equal(expected.Props.OrderBy(p => p.Key), actual.Props.OrderBy(p => p.Key));
            Assert.Equal(expected.Dims.OrderBy(d => d.Key), actual.Dims.OrderBy(d => d.Key));
        }

        /// <summary>
        /// The two rods are 30 apart. Each hangs 40 down from z 150 to z 110, which is where the
        /// angle sits. The clamp sits at the rods' top.
        /// </summary>
        private static Hanger NewHanger()
        {
            var h = new Hanger();
            h.Arms.Add(new Rod { Location = new Point3d(100, 0, 150), Direction = -Vector3d.ZAxis, Length = 40, Size = "3/8" });
            h.Arms.Add(new Rod { Location = new Point3d(130, 0, 150), Direction = -Vector3d.ZAxis, Length = 40, Size = "3/8" });
            h.Lowers.Add(new Angle { Location = new Point3d(100, 0, 110), Size = "2x2x1/4" });
            h.Uppers.Add(new CClamp { Location = new Point3d(100, 0, 150), Size = "3/8" });
            // Runs after arms and lowers are in place, so the lower is fitted from the rods just
            // added.
            h.RecalculateLowersFromArms();
            // Adds a one-arm isolated brace assembly to the hanger, built from a solid brace and a
            // 1x1 angle at 45 degrees and elevation 150.
            new SeismicBrace
            {
                Configuration = BraceConfiguration.OneArmIsolated, Angle = 45, Elevation = 150,
                AnchorPart = new SolidBrace { Size = "1" }, SuspensionPart = new Angle { Size = "1x1" }
            }.CreateBraceAssmebly(h);
            h.Props["PieceNumber"] = "H-1";
            return h;
        }

        // The parts of data/parts.dxf, built and labelled the way that drawing was written: a slab
        // opening with its tag (top elevation shown) and number, a hanger with its number, and an
        // elevation offset of 100.
        private static HoleOpening BuildLabelledParts(HostSession s)
        {
            // The offset is subtracted from shown elevations, so the tag's top elevation in the
            // first test reads 124 - 100 = 24, or 2'-0".
            ElevationOffset.Set(100);
            var hole = new HoleOpening { Location = new Point3d(0, 0, 120), Length = 24, Width = 12, Depth = 8 };
            hole.Props["PieceNumber"] = "OP-1";
            hole.Props["SystemName"] = "SA";
            // Runs before AddToDatabase, the same order that every test in this class follows.
            SharedUtilities.SetPartProps(hole);
            hole.AddToDatabase();
            // Queued points answered in order by the jigs in CreateLabels. The REGEN in the first
            // test shows the tag text near 6,20 and its leader starting at 3,4, both lifted to the
            // opening's top at z 124.
            s.Answer("6,20,0", "3,4,0");
            LabelUtil.CreateLabels(hole);
            s.Answer("20,-10,0");
            LabelUtil.SetLabelLocation(hole.ObjId, "NUMBER", false);
            // The view flag is set on a copy read back from the entity and then rewritten, so the
            // change lives in the drawing rather than only on the in-memory part.
            Part3d stored = ReadBack(hole.ObjId);
            stored.Labels_Top["OPENING_TAG"].Children["TOP_ELEVATION"] = true;
            EntityIO.WriteDataToEntity(stored);

            Hanger h = NewHanger();
            SharedUtilities.SetPartProps(h);
            h.AddToDatabase();
            LabelUtil.CreateLabels(h);
            // The hanger's number is picked at 110,10; REGEN later draws it at z 150, the hanger's
            // top.
            s.Answer("110,10,0");
            LabelUtil.SetLabelLocation(h.ObjId, "NUMBER", false);
            return hole;
        }

        [Fact]
        public void PartGoesIntoTheDrawingComesBackAndDrawsItsLabels()
        {
            using (var s = new HostSession(null))
            {
                // Worked box: location z 120 with depth 8 gives z 116 to 124, width 12 gives y -6
                // to 6, and length 24 gives x 0 to 24.
                HoleOpening hole = BuildLabelledParts(s);
                // Runs along Z with its normal on Y, so it is drawn as a cross over its top
                // instead of a plane.
                var vertical = new HoleOpening { Location = new Point3d(50, 0, 100), Direction = Vector3d.ZAxis, Normal = Vector3d.YAxis, Length = 12, Width = 8, Depth = 6 };
                vertical.AddToDatabase();

                Part3d back = ReadBack(hole.ObjId);
                Assert.Equal(hole.Props.OrderBy(p => p.Key), back.Props.OrderBy(p => p.Key));
                Assert.Equal(hole.Dims.OrderBy(d => d.Key), back.Dims.OrderBy(d => d.Key));

                string regen = s.Run("REGEN");
                Assert.Contains("SOLID3D box (0,-6,116) (24,6,124)", regen);
                // Horizontal opening: its plane; vertical one: the cross over its top.
                Assert.Contains("POLYGON (0,6,120) (0,-6,120) (24,-6,120) (24,6,120)", regen);
                // Worked cross: top at 100 + 12 = 112, x spans 50 ± 4 from width 8, and y spans ±
                // 3 from depth 6.
                Assert.Contains("LINE (54,3,112) (46,-3,112)", regen);
                Assert.Contains("LINE (46,3,112) (54,-3,112)", regen);
                // Tag at its pick with its leader, top elevation 124 less the offset 100; numbers
                // in their hexagons.
                Assert.Contains("TEXT \"12x8 SLEEVE\\PSA\\P24 LG.\\PT+2'-0\"\" at (5.6333,20,124)", regen);
                Assert.Contains("POLYLINE (3,4,124) (5.576,20,124)", regen);
                Assert.Contains("TEXT \"OP-1\" at (20,-10,124)", regen);
                Assert.Contains("POLYLINE (20.1117,-9.875,124) (20.1839,-10,124)", regen);
                Assert.Contains("TEXT \"H-1\" at (110,10,150)", regen);
            }
        }

        [Fact]
        public void EveryPartTypeIsNamedStoredAndReadBack()
        {
            // Types other parts are made from, not parts of their own.
            Type[] bases = { typeof(ExtendablePart), typeof(Joist), typeof(BracePart) };
            // Every concrete Part3d subclass in the assembly, except the building-block bases,
            // must also be registered in PartNames by name.
            Type[] types = typeof(Part3d).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(Part3d)) && !t.IsAbstract && !bases.Contains(t)).ToArray();
            Assert.Equal(types.Select(t => t.Name).OrderBy(n => n), PartNames.GetNames().Select(n => PartNames.GetTypeOf(n).Name).OrderBy(n => n));

            using (var s = new HostSession(null))
            {
                // Each part is placed 300 further along X than the one before, and x also gives
                // each part a different Object Elevation.
                double x = 0;
                foreach (Type t in types)
                {
                    Part3d p;
                    // BraceArm is built through its constructor from its brace and suspension
                    // parts and two end points. The hanger is given one rod as its arm.
                    if (t == typeof(BraceArm)) { p = new BraceArm(new SolidBrace { Size = "1" }, new Angle { Size = "1x1" }, new Point3d(x, 0, 120), new Point3d(x + 30, 0, 80), 45); }
                    else if (t == typeof(Hanger)) { p = new Hanger(); ((Hanger)p).Arms.Add(new Rod { Location = new Point3d(x, 0, 100) }); }
                    else { p = (Part3d)Activator.CreateInstance(t); p.Location = new Point3d(x, 0, 100); }
                    if (p is Joist) { p.Length = 240; }
                    x += 300;
                    p.Size = "2x2";
                    p.Props["PieceNumber"] = t.Name;
                    p.Dims["Object Elevation"] = x;
                    SharedUtilities.SetPartProps(p);
                    // Beyond success, the checks that follow confirm the part name maps back to
                    // the type, the solid has width along X, and a read-back copy matches.
                    Assert.True(p.AddToDatabase());

                    Assert.Equal(t, PartNames.GetTypeOf(p.PartName));
                    using (var tr = p.ObjId.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        Extents3d box = ((Solid3d)tr.GetObject(p.ObjId, OpenMode.ForRead)).GeometricExtents;
                        Assert.True(box.MaxPoint.X > box.MinPoint.X, t.Name);
                    }
                    AssertSame(p, ReadBack(p.ObjId));
                }

                // Joists too short for two web panels are still built.
                foreach (Joist j in new Joist[] { new KJoist(), new KCSJoist(), new LHJoist() })
                {
                    // 24 is a tenth of the 240 used above.
                    j.Length = 24;
                    Assert.True(j.AddToDatabase(), j.GetType().Name);
                }

                // A round column's shaft is as deep as it is wide, centred where the square one is.
                var column = new ConcreteColumn { IsRound = true, Depth = 20, Length = 120, CapitalThickness = 0, DropThickness = 0 };
                Extents3d shaft = column.CreateSolid().GeometricExtents;
                // Only the Z extent is checked: with Depth 20 the shaft spans z -16 to -4.
                Assert.Equal(new[] { -16.0, -4.0 }, new[] { shaft.MinPoint.Z, shaft.MaxPoint.Z });

                // A clevis written before the depth format (no Version) comes back converted:
                // its object width is the pipe size, its depth the pipe with two walls and the gap.
                var clevis = new Clevis { ObjectWidth = 4, Thickness = 0.25 };
                // The clevis is written without setting a Version prop, so reading it back goes
                // through the conversion.
                clevis.AddToDatabase();
                Part3d old = ReadBack(clevis.ObjId);
                Assert.Equal(4, old.Dims["Pipe Size"]);
                // Worked depth: pipe 4, two walls of 0.25 each, and a gap of 2 make 6.5.
                Assert.Equal(4 + 0.5 + 2, old.Depth);
                Assert.NotEqual("", old.Props["Version"]);
            }
        }

        [Fact]
        public void HangerComesBackWithItsArmsLowersUppersAndBraces()
        {
            using (var s = new HostSession(null))
            {
                Hanger h = NewHanger();
                h.AddToDatabase();
                // The read-back copy must rebuild its nested part lists from the one stored
                // entity.
                var back = (Hanger)ReadBack(h.ObjId);

                Assert.Equal(h.Arms.Count, back.Arms.Count);
                for (int i = 0; i < h.Arms.Count; i++) { AssertSame(h.Arms[i], back.Arms[i]); }
                AssertSame(h.Lowers.Single(), back.Lowers.Single());
                AssertSame(h.Uppers.Single(), back.Uppers.Single());
                // Both hangers carry exactly one brace assembly. Single throws if that is not so.
                var brace = (BraceArm)h.BraceAssemblies.Single();
                var braceBack = (BraceArm)back.BraceAssemblies.Single();
                AssertSame(brace, braceBack);
                AssertSame(brace.SuspensionPart, braceBack.SuspensionPart);
                AssertSame(brace.CeilingBrace, braceBack.CeilingBrace);
                AssertSame(brace.HangerBrace, braceBack.HangerBrace);
            }
        }

        [Fact]
        public void LabelsAreKeptPerViewAndDrawnOnThatSidesPlane()
        {
            using (var s = new HostSession(null))
            {
                // Labels are kept per view, so every view in the loop starts with no text drawn.
                var angle = new Angle { Location = new Point3d(0, 0, 120), Length = 36, Size = "2x2x1/4" };
                angle.Props["PieceNumber"] = "A-1";
                SharedUtilities.SetPartProps(angle);
                angle.AddToDatabase();
                LabelUtil.CreateLabels(angle);

                // View, then where the number picked at 10,-5,130 lands: on the side of the
                // 1.25 x 1.25 angle (top at 120, 36 long) that faces the view.
                string[,] views =
                {
                    { "0,0,1", "(10,-5,120)" }, { "0,0,-1", "(10,-5,118.75)" },
                    { "0,-1,0", "(10,-0.625,130)" }, { "0,1,0", "(10,0.625,130)" },
                    { "-1,0,0", "(0,-5,130)" }, { "1,0,0", "(36,-5,130)" },
                };
                // Each pass switches view and checks that no label text exists yet. It then places
                // the number at the same pick and checks that the only text lands on the side
                // facing that view. Worked examples: top gives z 120, bottom gives 120 - 1.25 =
                // 118.75, front gives y -0.625, and the left end gives x 0.
                for (int i = 0; i < views.GetLength(0); i++)
                {
                    s.Run("VPOINT " + views[i, 0]);
                    Assert.DoesNotContain("TEXT", s.Run("REGEN"));
                    s.Answer("10,-5,130");
                    LabelUtil.SetLabelLocation(angle.ObjId, "NUMBER", false);
                    string[] texts = s.Run("REGEN").Split('\n').Where(l => l.Contains("TEXT")).ToArray();
                    Assert.Single(texts);
                    Assert.Contains("TEXT \"A-1\" at " + views[i, 1], texts[0]);
                }
            }
        }

        [Fact]
        public void ElevationOffsetIsKeptInTheDrawing()
        {
            using (var s = new HostSession(null))
            {
                // A new drawing with no stored offset reads as 0.
                Assert.Equal(0, ElevationOffset.Get());
                ElevationOffset.Set(12.5);
                Assert.Equal(12.5, ElevationOffset.Get());
                ElevationOffset.Set(-3);
                Assert.Equal(-3, ElevationOffset.Get());

                // Saved on a machine with a decimal comma, opened on one with a decimal point.
                CultureInfo culture = CultureInfo.CurrentCulture;
                // The value is written under a decimal-comma culture and read under the restored
                // one. The round trip must still yield 1.5, so the stored text cannot depend on
                // the current culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try { ElevationOffset.Set(1.5); }
                finally { CultureInfo.CurrentCulture = culture; }
                Assert.Equal(1.5, ElevationOffset.Get());
            }
            // A drawing whose settings dictionary has no offset yet, as the duct program leaves it.
            using (var s = new HostSession(null))
            {
                Database db = HostApplicationServices.WorkingDatabase;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                    var settings = new DBDictionary();
                    // Creates the settings dictionary empty, so Get must fall back to 0 and Set
                    // must add the entry into an existing dictionary.
                    nod.SetAt("dtdsLabelStandards", settings);
                    tr.AddNewlyCreatedDBObject(settings, true);
                    tr.Commit();
                }
                Assert.Equal(0, ElevationOffset.Get());
                ElevationOffset.Set(7);
                Assert.Equal(7, ElevationOffset.Get());
            }
        }

        [Fact]
        public void PartsOpenedFromADxfDrawTheSameLabels()
        {
            // Keeps the indented REGEN lines except solids and trims them, so both drawings are
            // compared on labels, leaders and outlines.
            Func<string, string[]> drawn = regen => regen.Split('\n')
                .Where(l => l.StartsWith(" ") && !l.Contains("SOLID3D")).Select(l => l.Trim()).ToArray();
            string[] built;
            using (var s = new HostSession(null))
            {
                BuildLabelledParts(s);
                built = drawn(s.Run("REGEN"));
            }
            using (var s = new HostSession("parts.dxf"))
            {
                // The offset of 100 set in BuildLabelledParts must come back from the file.
                Assert.Equal(100, ElevationOffset.Get());
                Assert.Equal(built, drawn(s.Run("REGEN")));

                // The hanger's parts must come back in the order arms, lowers, uppers and brace
                // assemblies, with its brace arm rebuilt from a solid brace.
                var hanger = (Hanger)ReadBack(HostSession.Id(0x26B));
                Assert.Equal(new[] { "Rod", "Rod", "Angle", "C-Clamp", "Brace Arm" },
                    hanger.Arms.Concat(hanger.Lowers).Concat(hanger.Uppers).Concat(hanger.BraceAssemblies).Select(p => p.PartName));
                Assert.Equal("Solid Brace", ((BraceArm)hanger.BraceAssemblies[0]).HangerBrace.PartName);
            }
        }
    }
}
