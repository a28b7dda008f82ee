using System;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteNo.CoreClasses;
using SolteNo.Enumerations;
using SolteNo.Labels;
using SolteNo.StructureKit;
using SolteNo.SyroDexClasses;
using SolteNo.Utilities;
using Xunit;

namespace SolteNo.Tests
{
    /// <summary>
    /// The duct fittings' per-view labels (DtLabel, SyncLabel, LabelUtilities, LayerUtilities,
    /// UserData): drawn from the host, then the rules they rest on. labels.dxf is imperial: three
    /// rectangular-to-round transitions (24 x 12 to 14 round, top of duct 10'-0"), the first with
    /// labels in every view and its BOTTOM view's OVERRIDES off, the second with its text layer off,
    /// the third with its text layer frozen. labels_metric.dxf is the first one in millimetres
    /// (600 x 300 to 350, top 3000) with the font ROMANS.
    /// </summary>
    public class FittingLabelTests
    {
        private static Database Db { get { return Application.DocumentManager.MdiActiveDocument.Database; } }

        private static string LabelText(DtObject fitting, string name, string view)
        {
            var label = new SyncLabel { LabelName = name, ViewDirection = view };
            LabelUtilities.SetLabelText(fitting, null, label);
            return label.TextValue;
        }

        [Fact]
        public void EachViewDrawsItsOwnLabelsOnTheLabelLayers()
        {
            using (var s = new HostSession("labels.dxf"))
            {
                string top = HostSession.Drawn(s.Run("REGEN"), "100");
                // The size follows its connection; elevation, number and system follow the view.
                Assert.Contains("TEXT \"24 x 12\" at (0,4,120) h=4 dir=(1,0,0) [layer=SAMPTEXT", top);
                Assert.Contains("TEXT \"14Ø\" at (0,17.2,120) h=4 dir=(1,0,0) [layer=SAMPTEXT", top);
                Assert.Contains("TEXT \"T+10'-0\"\\PB+9'-0\"\" at (30,6,120) h=4 dir=(1,0,0) [layer=SAMPELEV", top);
                Assert.Contains("TEXT \"12\" at (-26,18,120) h=4 dir=(1,0,0) [layer=SAMPNUMBER", top);
                Assert.Contains("ARC center=(-26,18,120) r=5.6", top);
                Assert.Contains("TEXT \"SAMP\"", top);
                // Side views show depth first; the labels lie on the fitting's faces, read left
                // to right from where the view looks.
                string left = HostSession.Drawn(s.Run("VPOINT -1,0,0", "REGEN"), "100");
                Assert.Contains("TEXT \"12 x 24\" at (-12,6,114) h=4 dir=(0,-1,0) [layer=SAMPTEXT", left);
                Assert.Contains("TEXT \"T+10'-0\"\\PB+9'-0\"\" at (-12,30,134) h=4 dir=(0,-1,0)", left);
                Assert.DoesNotContain("L1-A", left);
                Assert.Contains("TEXT \"L1-A\" at (12,12,114) h=4 dir=(0,1,0)", HostSession.Drawn(s.Run("VPOINT 1,0,0", "REGEN"), "100"));
                Assert.Contains("TEXT \"12 x 24\" at (0,0,114) h=4 dir=(1,0,0)", HostSession.Drawn(s.Run("VPOINT 0,-1,0", "REGEN"), "100"));
                Assert.Contains("TEXT \"14Ø\" at (0,24,114) h=4 dir=(-1,0,0)", HostSession.Drawn(s.Run("VPOINT 0,1,0", "REGEN"), "100"));
            }
            using (var s = new HostSession("labels_metric.dxf"))
            {
                // Millimetres at 1:50: whole sizes, plain elevations, the font's own diameter sign.
                string top = HostSession.Drawn(s.Run("REGEN"), "100");
                Assert.Contains("TEXT \"600 x 300\" at (0,104.1667,3000) h=104.1667 dir=(1,0,0)", top);
                Assert.Contains("TEXT \"350ø\"", top);
                Assert.Contains("TEXT \"T+3000\\PB+2700\" at (750,150,3000) h=104.1667", top);
            }
        }

        [Theory]
        [InlineData(0, 0, 1, "TOP")]
        [InlineData(1, -1, 1, "TOP")]
        [InlineData(0, -1, 0.5, "TOP")]
        [InlineData(0, -1, 0.4, "FRONT")]
        [InlineData(0, 0, -1, "BOTTOM")]
        [InlineData(-1, 0, 0, "LEFT")]
        [InlineData(1, 0, 0, "RIGHT")]
        [InlineData(0, -1, 0, "FRONT")]
        [InlineData(0, 1, 0, "BACK")]
        [InlineData(0.1, 1, 0, "BACK")]
        [InlineData(0.2, 1, 0, "RIGHT")]
        public void TheViewIsChosenFromTheViewDirection(double x, double y, double z, string view)
        {
            // A fitting running along +Y with its top up: within 65° of its normal is TOP (or
            // BOTTOM); otherwise the side the view comes from, FRONT and BACK within 10° of its
            // axis.
            Assert.Equal(view, LabelUtilities.DetermineView(new Vector3d(x, y, z), Vector3d.ZAxis, Vector3d.YAxis, Point3d.Origin));
        }

        [Fact]
        public void SizeTextsFollowTheViewAndTheDrawingUnits()
        {
            using (var s = new HostSession("labels.dxf"))
            {
                // The drawing's settings are read at its first draw.
                s.Run("REGEN");
                DtObject fitting = DtFittingUtilities.GetDtObject(HostSession.Id(0x100));
                Assert.Equal("24x12", LabelText(fitting, "CONN1", "TOP"));
                Assert.Equal("12x24", LabelText(fitting, "CONN1", "LEFT"));
                Assert.Equal("14%%c", LabelText(fitting, "CONN2", "TOP"));
                // A round spiral end has only its diameter.
                fitting.Connections[2].ConnContext = DtConnection.DuctConnectionContext.Spiral;
                Assert.Equal("14%%c", LabelText(fitting, "CONN2", "TOP"));
                // Each top offset label takes its own bottom offset: the outlet top rises 12 - 2 - 14,
                // or lies centred with equal offsets (12 + 1 - 14 = -1).
                fitting.Dims.OffsetBottom1 = 2;
                fitting.Dims.OffsetBottom2 = -1;
                Assert.Equal("TU 4\"", LabelText(fitting, "OFFSETTOP", "TOP"));
                Assert.Equal("CL", LabelText(fitting, "OFFSETTOP2", "TOP"));
                // A pants' legs lie 1 in from the left and 2 apart: 24 - 1 - 14 - 2 - 4 leaves 3 on
                // the right, whichever side label shows it.
                fitting.ObjectType = ObjectType.Rect_Pants;
                DtConnection leg = fitting.Connections[1].Clone();
                leg.Width = 4;
                fitting.Connections.Add(3, leg);
                fitting.Dims.OffsetLeft1 = 1;
                fitting.Dims.OffsetLeft2 = 2;
                Assert.Equal("1\" OFFSET", LabelText(fitting, "OFFSETLEFT2", "TOP"));
                Assert.Equal("3\" OFFSET", LabelText(fitting, "OFFSETRIGHT2", "TOP"));
                // Inches round to quarters.
                fitting.Connections[1].Width = 24.3;
                Assert.Equal("24.25x12", LabelText(fitting, "CONN1", "TOP"));
                // A square elbow's straights are throats seen from the front.
                fitting.ObjectType = ObjectType.Rect_Elbow_Square;
                fitting.Dims.Straight3 = 4;
                Assert.Equal("4\"TH", LabelText(fitting, "STRAIGHT3", "FRONT"));
                // A spiral elbow's back face lies past its round outlet.
                fitting.ObjectType = ObjectType.Spiral_Elbow_Radius;
                fitting.Dims.Straight1 = 8;
                Assert.Equal(fitting.Location + fitting.Direction * (8 + 14), LabelUtilities.GetLabelPlane(fitting, "BACK", Vector3d.YAxis).PointOnPlane);
            }
            using (var s = new HostSession("labels_metric.dxf"))
            {
                s.Run("REGEN");
                DtObject fitting = DtFittingUtilities.GetDtObject(HostSession.Id(0x100));
                Assert.Equal("600x300", LabelText(fitting, "CONN1", "TOP"));
                Assert.Equal("350ø", LabelText(fitting, "CONN2", "TOP"));
                // Millimetres round to whole ones.
                fitting.Connections[1].Width = 601.4;
                Assert.Equal("601x300", LabelText(fitting, "CONN1", "TOP"));
            }
        }

        [Fact]
        public void ElevationTextsTakeTheOffsetsAndTheDrawingUnits()
        {
            string t = "", b = "", c = "", message = "";
            using (var s = new HostSession("labels.dxf"))
            {
                s.Run("REGEN");
                DtObject fitting = DtFittingUtilities.GetDtObject(HostSession.Id(0x100));
                var ent = (Entity)HostSession.Id(0x100).GetObject(OpenMode.ForRead);
                LabelUtilities.GetElevationTexts(fitting, ent, ref t, ref b, ref c, 0);
                Assert.Equal(new[] { "+10'-0\"", "+9'-0\"", "+9'-6\"" }, new[] { t, b, c });
                // Feet and inches to the half inch, the half in the drawing's font (SIMPFRAC "i").
                LabelUtilities.GetElevationTexts(fitting, ent, ref t, ref b, ref c, 6.5);
                Assert.Equal(new[] { "+9'-5i\"", "+8'-5i\"" }, new[] { t, b });
                // A manual adjustment is added and marked.
                fitting.ElevationAdjustTop = 1;
                LabelUtilities.GetElevationTexts(fitting, ent, ref t, ref b, ref c, 0);
                Assert.Equal("+10'-1\"*", t);
                // The fitting's own offset adds to the drawing's and is told in the message.
                fitting.ElevationOffset = 12;
                Assert.Equal(12, LabelUtilities.GetElevOffset(ent, fitting, ref message));
                Assert.Equal("FROM+1'-0\"", message);
                // The drawing's offset as the plug-in saves it, and the pipe text height's
                // default, read on a machine with a decimal comma.
                ElevationOffset.Set(1.5);
                double height = 0;
                CultureInfo culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    Assert.Equal(13.5, LabelUtilities.GetElevOffset(ent, fitting, ref message));
                    using (OpenCloseTransaction oct = Db.TransactionManager.StartOpenCloseTransaction())
                    {
                        LabelUtilities.SetPipeAnnoTextHeightValues(oct, (DBDictionary)oct.GetObject(Db.NamedObjectsDictionaryId, OpenMode.ForRead), ref height);
                    }
                }
                finally { CultureInfo.CurrentCulture = culture; }
                Assert.Equal(3.5, height);
            }
            using (var s = new HostSession("labels_metric.dxf"))
            {
                s.Run("REGEN");
                DtObject fitting = DtFittingUtilities.GetDtObject(HostSession.Id(0x100));
                LabelUtilities.GetElevationTexts(fitting, (Entity)HostSession.Id(0x100).GetObject(OpenMode.ForRead), ref t, ref b, ref c, 0);
                Assert.Equal(new[] { "+3000", "+2700", "+2850" }, new[] { t, b, c });
            }
        }

        [Fact]
        public void UnitsConvertAndRoundToTheirSteps()
        {
            // Hard conversion uses 25.4 and the step, soft conversion counts 25 to the inch.
            Assert.Equal(300, LabelUtilities.ConvertImpMet(12, false, 10));
            Assert.Equal(300, LabelUtilities.ConvertImpMet(12.3, true, 10));
            Assert.Equal(11.75, LabelUtilities.ConvertMetImp(300, false, 0.25));
            Assert.Equal(12, LabelUtilities.ConvertMetImp(300, true, 0.25));
            // Lengths: imperial in feet and inches, metric in whole steps, either way converted.
            Assert.Equal("9'-6\"", LabelUtilities.ConvertToLabel(114, ConversionType.Imp_Imp, FractionType.SimpFrac, 0.5, true));
            Assert.Equal("10'-0\"", LabelUtilities.ConvertToLabel(3000, ConversionType.Met_ImpS, FractionType.SimpFrac, 0.5, true));
            Assert.Equal("2896", LabelUtilities.ConvertToLabel(114, ConversionType.Imp_MetH, FractionType.SimpFrac, 1, true));
            Assert.Equal("2900", LabelUtilities.ConvertToLabel(2897, ConversionType.Met_Met, FractionType.RoundedDecimal, 10, false));
            // Fraction forms other than the font's glyphs.
            Assert.Equal("12.25", LabelUtilities.GetTextFraction(12.3, FractionType.RoundedDecimal, 4));
            Assert.Equal("-3 3/4", LabelUtilities.GetTextFraction(-2.25, FractionType.SideBySide, 4));
            Assert.Equal("1.235", LabelUtilities.GetTextFraction(1.23456, FractionType.ExactDecimal, 16));
            Assert.Equal("NAN", LabelUtilities.GetTextFraction(double.NaN, FractionType.SimpFrac, 16));
        }

        [Fact]
        public void SimpleFractionsUseTheDrawingsFont()
        {
            using (var s = new HostSession("labels.dxf"))
            {
                s.Run("REGEN");
                // SIMPFRAC draws fractions as single letters: 1/4 is "r", 1/16 is "q".
                Assert.Equal("10r", LabelUtilities.GetTextFraction(10.3, FractionType.SimpFrac, 4));
                Assert.Equal("2q", LabelUtilities.GetTextFraction(2.07, FractionType.SimpFrac, 16));
                // A fraction rounding up to a whole carries into it.
                Assert.Equal("4", LabelUtilities.GetTextFraction(3.97, FractionType.SimpFrac, 16));
                Assert.Equal("r", LabelUtilities.GetTextFraction(10.3, FractionType.SimpFrac, 4, true));
            }
            using (var s = new HostSession("labels_metric.dxf"))
            {
                s.Run("REGEN");
                // Any other font gets stacked MText fractions.
                Assert.Equal("10{\\H0.7x;\\S1#4;}", LabelUtilities.GetTextFraction(10.3, FractionType.SimpFrac, 4));
            }
        }

        [Fact]
        public void LabelsAreHiddenByTheViewOverridesAndTheTextLayer()
        {
            using (var s = new HostSession("labels.dxf"))
            {
                string regen = s.Run("REGEN");
                // Text layer off (110) or frozen (120): only the piece number, on its own layer.
                foreach (string handle in new[] { "110", "120" })
                {
                    string labels = HostSession.Drawn(regen, handle);
                    Assert.DoesNotContain("24 x 12", labels);
                    Assert.Contains("TEXT \"12\"", labels);
                }
                // The BOTTOM view's OVERRIDES record is off: its stored size label is not drawn.
                Assert.DoesNotContain("ENTITY", HostSession.Drawn(s.Run("VPOINT 0,0,-1", "REGEN"), "100"));

                // The layer's state is read at each draw.
                using (Transaction tr = Db.TransactionManager.StartTransaction())
                {
                    var layers = (LayerTable)tr.GetObject(Db.LayerTableId, OpenMode.ForRead);
                    ((LayerTableRecord)tr.GetObject(layers["RATEXT"], OpenMode.ForWrite)).IsOff = false;
                    ((LayerTableRecord)tr.GetObject(layers["SAMPTEXT"], OpenMode.ForWrite)).IsFrozen = true;
                    tr.Commit();
                }
                regen = s.Run("VPOINT 0,0,1", "REGEN");
                Assert.Contains("TEXT \"24 x 12\" at (100,4,120)", HostSession.Drawn(regen, "110"));
                Assert.DoesNotContain("24 x 12", HostSession.Drawn(regen, "100"));
                Assert.Contains("TEXT \"12\" at (-26,18,120)", HostSession.Drawn(regen, "100"));
            }
        }
    }
}
