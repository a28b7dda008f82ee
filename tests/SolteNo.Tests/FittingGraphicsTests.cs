using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using SolteNo.DrawOverrules;
using SolteNo.SyroDexClasses;
using SolteNo.Utilities;
using Xunit;

namespace SolteNo.Tests
{
    /// <summary>
    /// The duct fittings' extra graphics drawn by DtDrawOverrule, per type, from fittings.dxf (one
    /// fitting of each kind, each 100 along X from the one before).
    /// </summary>
    public class FittingGraphicsTests
    {
        private static int Count(string drawn, string what)
        {
            return Regex.Matches(drawn, Regex.Escape(what)).Count;
        }

        [Fact]
        public void EachFittingTypeDrawsItsExtraGraphics()
        {
            using (var s = new HostSession("fittings.dxf"))
            {
                string regen = s.Run("REGEN");
                var expected = new[]
                {
                    new[] { "110", "LINE (12,2,106) (0,22,107)" },                          // square-to-round
                    new[] { "138", "LINE (238,22,106) (250,2,107)" },                       // round-to-square
                    new[] { "140", "CIRCLE center=(300,-2,100) r=5.875" },                  // spiral collar
                    new[] { "150", "CIRCLE center=(400,8,100) r=5" },                       // tap transition
                    new[] { "160", "SOLID3D box (491,8.5,99.5) (509.25,13.5,100.5)" },      // tap damper handle
                    new[] { "170", "SOLID3D box (593.75,5.875,99.5) (606,10,100.5)" },      // end cap damper handle
                    new[] { "180", "LINE (710.5,6,106) (709.5,8,106)" },                    // FD
                    new[] { "190", "CIRCLE center=(800,8,100) r=6" },                       // FSD
                    new[] { "1A0", "CIRCLE center=(900,8,100) r=5" },                       // MFD
                    new[] { "1B0", "LINE (1009.5,6,105) (1008.5,8,105)" },                  // CFD
                    new[] { "1C0", "LINE (1112,0,100) (1113.3333,1.3333,100)" },            // MOD decal
                    new[] { "1E0", "LINE (1306,-3,99.8) (1300,0,100)" },                    // air distribution
                    new[] { "1F0", "POLYLINE (1388,8,106) (1412,8,106) (1412,8,94) (1388,8,94)" }, // wall opening
                    new[] { "200", "LINE (1495.0503,4.9497,96) (1504.9497,-4.9497,96)" },   // slab opening
                    new[] { "210", "ARC (1601.3258,14.5492,106) (1600,14,106) (1599.4508,12.6742,106)" }, // vanes
                    new[] { "220", "ARC (1700.4559,2,106) (1705.5944,14.4056,106) (1718,19.5441,106)" },
                };
                foreach (string[] e in expected)
                {
                    Assert.Contains(e[1], HostSession.Drawn(regen, e[0]));
                }
            }
        }

        [Fact]
        public void TransitionLinesRunFromTheSquareEndToTheRoundEndInPlanOnly()
        {
            using (var s = new HostSession("fittings.dxf"))
            {
                string plan = s.Run("REGEN");
                // Round end at connection 2: the square end Straight1 in, the round end Straight2
                // back from connection 2, with the round end's width line.
                Assert.Contains("LINE (7,22,100) (-7,22,100)", HostSession.Drawn(plan, "110"));
                // Round end at connection 1: the direction is reversed.
                Assert.Contains("LINE (243,2,100) (257,2,100)", HostSession.Drawn(plan, "138"));
                // A spiral oval end: the edges end at the flats, 5 either side of the middle.
                string oval = HostSession.Drawn(plan, "120");
                Assert.Contains("LINE (112,2,106) (105,22,105)", oval);
                Assert.Contains("LINE (110,22,100) (90,22,100)", oval);
                // A spiral round end on connection 1 (a spiral to rectangular transition).
                Assert.Contains("LINE (194,2,100) (206,2,100)", HostSession.Drawn(plan, "130"));
                Assert.Equal(9, Count(HostSession.Drawn(s.Run("VPOINT 0,0,-1", "REGEN"), "110"), "LINE "));

                // Seen from the side the transitions draw nothing; a tap's lines draw in any view.
                string side = s.Run("VPOINT 1,0,0", "REGEN");
                Assert.Equal("", HostSession.Drawn(side, "110"));
                Assert.Equal("", HostSession.Drawn(side, "138"));
                string tap = HostSession.Drawn(side, "150");
                Assert.Equal(8, Count(tap, "LINE "));
                Assert.Contains("LINE (392,0,104) (395,8,100)", tap);
            }
        }

        [Fact]
        public void SpiralCollarsAreDrawnOnMaleSpiralEndsOnly()
        {
            using (var s = new HostSession("fittings.dxf"))
            {
                string regen = s.Run("REGEN");
                // The coupling's male end gets a round collar 2 out, hidden; its female end none.
                string coupling = HostSession.Drawn(regen, "140");
                Assert.Equal(1, Count(coupling, "CIRCLE"));
                Assert.Equal(5, Count(coupling, "ltype=HIDDEN2"));
                Assert.Contains("LINE (300,0,105.875) (300,-2,105.875)", coupling);
                // A female spiral end (spiral to rectangular) gets none.
                Assert.DoesNotContain("HIDDEN2", HostSession.Drawn(regen, "130"));
                // A male oval end: two end arcs, the flats joining them, six lines along.
                string oval = HostSession.Drawn(regen, "120");
                Assert.Contains("ARC (105,26,104.875) (109.875,26,100) (105,26,95.125)", oval);
                Assert.Contains("ARC (95,26,104.875) (90.125,26,100) (95,26,95.125)", oval);
                Assert.Equal(10, Count(oval, "ltype=HIDDEN2"));
            }
        }

        [Fact]
        public void DamperHandlesNeedVdOnTapsButNotOnVdEndCaps()
        {
            using (var s = new HostSession("fittings.dxf"))
            {
                Database db = Application.DocumentManager.MdiActiveDocument.Database;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Func<long, string, string> draw = (handle, accessories) =>
                    {
                        var ent = (Entity)tr.GetObject(HostSession.Id(handle), OpenMode.ForRead);
                        DtObject dtObj = DtFittingUtilities.GetDtObject(ent);
                        if (accessories == null) { dtObj.Props.Remove("Accessories"); }
                        else { dtObj.Props["Accessories"] = accessories; }
                        var vd = new ViewportDraw();
                        DamperHandle.Draw(dtObj, ent, vd);
                        return string.Join("\n", vd.Log);
                    };
                    Assert.Equal("", draw(0x160, ""));
                    Assert.Contains("SOLID3D box (491,8.5,99.5) (509.25,13.5,100.5)", draw(0x160, "VD"));
                    // VD-R hands a tap's handle the other way.
                    Assert.Contains("SOLID3D box (490.75,8.875,99.5) (509,13,100.5)", draw(0x160, "VD-R"));
                    // An end cap with a VD tap always has one, sized from the round tap; VD-L hands it.
                    Assert.Contains("SOLID3D box (594,5.5,99.5) (606.25,10.5,100.5)", draw(0x170, ""));
                    Assert.Contains("SOLID3D box (594,5.5,99.5) (606.25,10.5,100.5)", draw(0x170, null));
                    Assert.Contains("SOLID3D box (593.75,5.875,99.5) (606,10,100.5)", draw(0x170, "VD-L"));
                }
            }
        }

        [Fact]
        public void FireDamperMarksAreStrokesAcrossTheFaceOrRingsForATakeOff()
        {
            using (var s = new HostSession("fittings.dxf"))
            {
                string plan = s.Run("REGEN");
                // Rectangular: strokes 2 apart across the width and both side offsets, at the top.
                string fd = HostSession.Drawn(plan, "180");
                Assert.Equal(11, Count(fd, "LINE "));
                Assert.Contains("LINE (690.5,6,106) (689.5,8,106)", fd);
                // Round and oval with the take-off option: three rings, the oval's of its depth.
                Assert.Equal(3, Count(HostSession.Drawn(plan, "190"), "r=6 "));
                Assert.Equal(3, Count(HostSession.Drawn(plan, "1A0"), "r=5 "));
                // The custom fire damper's zigzag spans its width (Straight3).
                string cfd = HostSession.Drawn(plan, "1B0");
                Assert.Equal(10, Count(cfd, "LINE "));
                Assert.Contains("LINE (991.5,6,105) (990.5,8,105)", cfd);

                // From the side the strokes run down the depth instead.
                string side = s.Run("VPOINT 1,0,0", "REGEN");
                fd = HostSession.Drawn(side, "180");
                Assert.Equal(6, Count(fd, "LINE (711,6,"));
                Assert.Contains("LINE (711,6,104.5) (711,8,105.5)", fd);
                Assert.Equal(5, Count(HostSession.Drawn(side, "1B0"), "LINE (1010,6,"));
            }
        }

        [Fact]
        public void TheMotorDecalShowsOnlyLookingAlongTheNormal()
        {
            using (var s = new HostSession("fittings.dxf"))
            {
                // An upright M beside the damper's right side, read the right way from below too.
                Assert.Contains("LINE (1110.6667,-1.3333,100) (1110.6667,1.3333,100)", HostSession.Drawn(s.Run("REGEN"), "1C0"));
                Assert.Contains("LINE (1113.3333,-1.3333,100) (1113.3333,1.3333,100)", HostSession.Drawn(s.Run("VPOINT 0,0,-1", "REGEN"), "1C0"));
                Assert.Equal("", HostSession.Drawn(s.Run("VPOINT 0,-1,0", "REGEN"), "1C0"));
                UserData.SetBoolean("DISPLAY-M-ON-MOTORS", false);
                Assert.Equal("", HostSession.Drawn(s.Run("VPOINT 0,0,1", "REGEN"), "1C0"));
            }
        }

        [Fact]
        public void AirDistributionGraphicsFollowTheDrawDate()
        {
            using (var s = new HostSession("fittings.dxf"))
            {
                // Drawn before 08/23/2017: the old graphics, in plan; the return system gets two
                // corner lines.
                string plan = s.Run("REGEN");
                Assert.Equal("", HostSession.Drawn(plan, "1D0"));
                string old = HostSession.Drawn(plan, "1E0");
                Assert.Equal(2, Count(old, "ENTITY Line"));
                Assert.Contains("LINE (1294,3,99.8) (1300,0,100)", old);

                // Drawn later: the new graphics, on the face seen from the side; the exhaust system
                // gets a third line, and the left view draws them dashed.
                string right = s.Run("VPOINT 1,0,0", "REGEN");
                Assert.Equal("", HostSession.Drawn(right, "1E0"));
                string face = HostSession.Drawn(right, "1D0");
                Assert.Equal(3, Count(face, "ENTITY Line [layer=DUCT ltype=ByLayer"));
                Assert.Contains("LINE (1200,6,97) (1200,0,100)", face);
                Assert.Equal(3, Count(HostSession.Drawn(s.Run("VPOINT -1,0,0", "REGEN"), "1D0"), "ENTITY Line [layer=DUCT ltype=DASHED"));

                // A day-first machine reads the dates its own way and still draws the graphics.
                CultureInfo culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo("en-GB");
                try { Assert.Equal(2, Count(HostSession.Drawn(s.Run("VPOINT 0,0,1", "REGEN"), "1E0"), "ENTITY Line")); }
                finally { CultureInfo.CurrentCulture = culture; }
            }
        }

        [Fact]
        public void OpeningsDrawTheirSleeveOrCross()
        {
            using (var s = new HostSession("fittings.dxf"))
            {
                string regen = s.Run("REGEN");
                // A rectangular wall opening: its four sleeve faces, and its outline and diagonals
                // on the far face of the wall.
                string wall = HostSession.Drawn(regen, "1F0");
                Assert.Equal(4, Count(wall, "ENTITY Solid"));
                Assert.Contains("LINE (1388,8,106) (1412,8,94)", wall);
                // A round slab opening: a cross of its diameter on top of the slab.
                string slab = HostSession.Drawn(regen, "200");
                Assert.Equal(2, Count(slab, "ENTITY Line"));
                Assert.Contains("LINE (1504.9497,4.9497,96) (1495.0503,-4.9497,96)", slab);
            }
        }

        [Fact]
        public void TurningVanesAreSquareOrFlowStyle()
        {
            using (var s = new HostSession("fittings.dxf"))
            {
                string regen = s.Run("REGEN");
                // Square style (square elbow): 90-degree vanes 2.5 apart along the heel-throat
                // diagonal, hidden.
                string square = HostSession.Drawn(regen, "210");
                Assert.Equal(12, Count(square, "ARC "));
                Assert.Equal(12, Count(square, "ltype=HIDDEN "));
                Assert.Contains("ARC (1591.0401,24.8349,106) (1589.7143,24.2857,106) (1589.1651,22.9599,106)", square);
                // Flow style (radius-throat square-heel elbow): vanes about the throat centre,
                // closer near the throat, each with its lead-in and lead-out.
                string flow = HostSession.Drawn(regen, "220");
                Assert.Equal(2, Count(flow, "ARC "));
                Assert.Contains("ARC (1707.7401,2,106) (1710.7452,9.2548,106) (1718,12.2599,106)", flow);
                Assert.Contains("LINE (1707.7401,2,106) (1707.7401,0,106)", flow);
                Assert.Contains("LINE (1718,12.2599,106) (1720,12.2599,106)", flow);
            }
        }
    }
}
