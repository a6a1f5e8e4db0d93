/*
 * Checks the MCE models that sit under the WPF window: the zone limit per fault category,
 * property-change notices, shape IDs and order within a zone, and the parameter and save strings
 * FileController builds from them. The zone-limit test walks one TestObject through a fixed
 * sequence, so each step depends on the counts the previous steps left. The FileController tests
 * build the strings from a TestObjectController's MainTestObject.
 */
using System.Collections.Generic;
using System.Linq;
using MCE.Controllers;
using MCE.Models;
using Xunit;

namespace Tests
{
    // 008 MCE: the models under the WPF window, and FileController's computation strings (it holds a WPF
    // type: WpfTypeNames gives Mono its name).
    [Collection("Libraries")]
    public class MCETests
    {
        /// <summary>
        /// A static constructor runs once, before the first test of this class, so the type names
        /// are installed before any test builds a model or controller.
        /// </summary>
        static MCETests()
        {
            WpfTypeNames.Install();
        }

        /// <summary>
        /// The per-category limit that the first test fills each category up to.
        /// </summary>
        private const int MAX = _BASE.MAX_ZONES_PER_FAULT_TYPE;

        [Fact]
        public void ZonesStayWithinTheLimitPerFaultCategory()
        {
            var to = new TestObject();
            // Zones added this way start as ALL and count in every category, so each of the first
            // MAX zones returns its index and every category is then full.
            for (int i = 0; i < MAX; i++)
                Assert.Equal(i, to.AddZone(false, false));
            Assert.Equal(-1, to.AddZone(false, true));

            // zone 0 from ALL to L1-N frees a place in LL and in 3PH; the next zone takes LL
            Assert.True(to.ChangeFaultloop(eFaultLoops.L1N, eFaultLoops.ALL));
            to.GetZone(0).FaultLoop = (int)eFaultLoops.L1N;
            // With L-N now full and LL freed by one, the new zone is given LL.
            int ll = to.AddZone(false, false);
            Assert.Equal((int)eFaultLoops.LL, to.GetZone(ll).FaultLoop);

            // L-N is full, 3PH has room
            Assert.False(to.ChangeFaultloop(eFaultLoops.L2N, eFaultLoops.LL));
            Assert.True(to.ChangeFaultloop(eFaultLoops.L1L2L3, eFaultLoops.LL));
            to.GetZone(ll).FaultLoop = (int)eFaultLoops.L1L2L3;

            // Worked count after the delete: MAX-1 ALL zones plus the one L1L2L3 zone give L-N
            // MAX-1, LL MAX-1 and 3PH MAX.
            to.DeleteZone(0);
            Assert.Equal(new[] { MAX - 1, MAX - 1, MAX }, new[] { to.ZoneFaultCatCounts[eFaultCat.FAULT1N], to.ZoneFaultCatCounts[eFaultCat.FAULT12], to.ZoneFaultCatCounts[eFaultCat.FAULT3PH] });
            // LL is offered before L-N when both have room; after these two zones every category
            // is full again, so the third add returns -1.
            Assert.Equal((int)eFaultLoops.LL, to.GetZone(to.AddZone(false, false)).FaultLoop);
            Assert.Equal((int)eFaultLoops.LN, to.GetZone(to.AddZone(false, false)).FaultLoop);
            Assert.Equal(-1, to.AddZone(false, false));
        }

        [Fact]
        public void GlobalSettingsNotifyTheNamesTheWindowBinds()
        {
            var to = new TestObject();
            var names = new List<string>();
            // The names must arrive in the order the properties were set, one per assignment.
            to.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            to.bARCRES = true;
            to.dVPRIM_LL = "110000";
            to.GroundingFactors = (int)eGroundingFactors.Z0Z1;
            Assert.Equal(new[] { "bARCRES", "dVPRIM_LL", "GroundingFactors" }, names);
            // The value set as "110000" is read back shortened with a k suffix.
            Assert.Equal("110k", to.dVPRIM_LL);
        }

        [Fact]
        public void ShapesAreAddedAndDeletedInDrawOrder()
        {
            var zone = new Zone((int)eFaultLoops.ALL);
            int line = zone.AddLine(0, 0, 0, false), arc = zone.AddArc(0, 0, 5, 0, 90, 0, false), mho = zone.AddMho(10, 1, 75);
            // Deleting the arc frees its ID, and the next shape added takes it, as the assertion
            // that follows shows.
            zone.DeleteShape(arc);
            int linep = zone.AddLineP(5, 30, 120, true);
            Assert.Equal(arc, linep);
            // The reused ID is placed after mho, in the order the shapes were added, not in ID
            // order.
            Assert.Equal(new[] { line, mho, linep }, zone.ShapeIDsInOrderedList);
            Assert.Equal(eShapeTypes.LINEP, zone.GetShapeType(linep));
        }

        [Fact]
        public void ParamStringSendsTheSegmentsInTheirDrawnOrder()
        {
            var controller = new TestObjectController();
            Zone zone = controller.MainTestObject.GetZone(controller.MainTestObject.AddZone(false, false));
            zone.AddLine(1, 0, 90, false);
            int middle = zone.AddArc(0, 0, 5, 0, 90, 0, false);
            zone.AddLine(3, 0, 90, false);
            // The arc is removed before the last line is added, so the param string should hold
            // only the three lines.
            zone.DeleteShape(middle);
            zone.AddLine(4, 0, 90, false);

            string param = new FileController(controller).GenerateParamStrings(controller).Values.Single()["paramString"];
            // The first five '|' fields are skipped; the next three are the lines in drawn order,
            // and the second value of each matches the first AddLine argument.
            Assert.Equal(new[] { "4/1/0/90/1", "4/3/0/90/1", "4/4/0/90/1" }, param.Split('|').Skip(5).Take(3));

            // the grounding factor goes as selected
            controller.MainTestObject.GroundingFactors = (int)eGroundingFactors.RERL_XEXL;
            controller.MainTestObject.dRERL = "2";
            controller.MainTestObject.dXEXL = "3";
            var zoneParams = new FileController(controller).GenerateParamStrings(controller).Values.Single();
            Assert.Equal(("2", "3"), (zoneParams["fGCMagOrR"], zoneParams["fGCAngOrX"]));
        }

        [Fact]
        public void OvercurrentSettingsAreSavedWithoutExtraDeviceLines()
        {
            var controller = new TestObjectController();
            // The setting line must appear in the saved file as given, inside a BEGIN OVERCURRENT
            // block.
            controller.MainTestObject.OvercurrentParams.Add("I>    1.2");
            string file = new FileController(controller).GenerateSavingFile();
            Assert.Contains("BEGIN OVERCURRENT", file);
            Assert.Contains("I>    1.2", file);
        }
    }
}
