using System;
using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.PipeFittingServer;
using BelneLia.Hydraulics.TeeJunctionMethodLib;
using ThermoStandIn;
using Xunit;
using static PipeFittingServer.Tests.Fluids;

namespace PipeFittingServer.Tests
{
    public class TeeJunctionTests
    {
        const double D = 0.1;
        static readonly double Head = Math.Pow(10 / (Math.PI / 4 * D * D), 2) / (2 * 998);   // the combined 10 kg/s

        /// <summary>A tee of water: flows (kg/s, null unknown), port types and diameters; port states given where a flow is.</summary>
        static TeeJunction Make(MethodTypeForTee method, Stream[] streams, PortType[] types, double d0 = D)
        {
            var tee = new TeeJunction(TeeAngle.PlaneAngle90Degree, method) { PhysicalPropertyPackage = Package };
            for (int i = 0; i < 3; i++)
            {
                tee.GetPort(i).Stream = streams[i];
                tee.GetPort(i).Diameter.Value = i == 0 ? d0 : D;
                tee.GetPort(i).Type = types[i];
            }
            return tee;
        }

        static Stream[] Combining(out Stream outlet)
        {
            outlet = Empty(Water(1, 1e5));
            outlet.MassFlowrate.Value = 10;
            return new[] { Water(6, 5e5), outlet, Water(4, 5.001e5) };
        }

        static readonly PortType[] CombiningTypes = { PortType.In, PortType.Out, PortType.In };

        [Fact]
        public void CombiningTeeByEachMethod()
        {
            // q = 0.4 of a sharp equal tee: Miller's run 0.3 and branch 0.1; Gardel's formulas; the partial flow's one head
            double q = 0.4;
            double gardelRun = 0.03 * 0.36 - q * q * (1 + 1.62 * (0 - 1)) + q * 0.6;
            double gardelBranch = -0.92 * 0.36 - q * q * (1.2 * (0 - 1)) + q * 0.6;
            var cases = new (MethodTypeForTee method, double run, double branch)[]
            {
                (MethodTypeForTee.IdealFlow, 0, 0), (MethodTypeForTee.FullFlow, 0, 0), (MethodTypeForTee.Miller, 0.3, 0.1),
                (MethodTypeForTee.Gardel, gardelRun, gardelBranch), (MethodTypeForTee.PartialFlow, 1, 1),
            };
            foreach (var (method, run, branch) in cases)
            {
                Stream outlet;
                var tee = Make(method, Combining(out outlet), CombiningTypes);
                Assert.Equal(TeeType.Standard, tee.Style);
                // main to main: the run loses K heads of the combined flow
                Assert.Equal(run * Head, tee.GetPressureDifference(0, 1), 3);

                // CalculatePressureDrop sets the unknown outlet from the run, then solves the branch leg from it
                var streams = Combining(out outlet);
                var fresh = Make(method, streams, CombiningTypes);
                fresh.CalculatePressureDrop();
                Assert.Equal(5e5 - run * Head, P(outlet), 3);
                Assert.Equal(P(outlet) + branch * Head, P(streams[2]), 3);
                Assert.Equal(branch * Head, fresh.GetPressureDifference(2, 1), 3);
            }
        }

        [Fact]
        public void DividingTeeAndYJunction()
        {
            // dividing: 10 kg/s in at port 0, 6 out of the run, 4 out of the branch (q = 0.4)
            var run = Empty(Water(6, 1e5)); run.MassFlowrate.Value = 6;
            var branch = Empty(Water(4, 1e5)); branch.MassFlowrate.Value = 4;
            var tee = Make(MethodTypeForTee.Miller, new[] { Water(10, 5e5), run, branch }, new[] { PortType.In, PortType.Out, PortType.Out });
            Assert.Equal(TeeType.Reverse, tee.Style);
            Assert.Equal(0.04 * Head, tee.GetPressureDifference(0, 1), 3);
            Assert.Equal(0.89 * Head, tee.GetPressureDifference(0, 2), 3);

            // an anti-Y: the branch port is the common inlet and divides between ports 0 and 1
            var leg0 = Empty(Water(4, 1e5)); leg0.MassFlowrate.Value = 4;
            var leg1 = Empty(Water(6, 1e5));
            var y = Make(MethodTypeForTee.Gardel, new[] { leg0, leg1, Water(10, 5e5) }, new[] { PortType.Out, PortType.Out, PortType.In });
            Assert.Equal(TeeType.AntiY, y.Style);
            y.CalculatePressureDrop();
            Assert.True(P(leg0) < 5e5 && P(leg1) < 5e5);
            Assert.Equal(6, leg1.MassFlowrate.Value, 9);
        }

        [Fact]
        public void APortSmallerThanTheBodyGoesThroughASwage()
        {
            Stream outlet;
            var equal = Make(MethodTypeForTee.Miller, Combining(out outlet), CombiningTypes);
            double dpEqual = equal.GetPressureDifference(0, 1);

            var narrowIn = Combining(out outlet);
            var tee = Make(MethodTypeForTee.Miller, narrowIn, CombiningTypes, 0.08);
            double dp = tee.GetPressureDifference(0, 1);

            // the run inlet first widens from 0.08 m to the body through a sudden enlargement
            var widened = Empty(narrowIn[0]);
            var swage = new SuddenEnlargement(0.08, D, Water(6, 5e5), widened) { PhysicalPropertyPackage = Package };
            double swageDp = swage.CalculatePressureDrop();
            Assert.Equal(dpEqual - swageDp, dp, 0);
        }

        [Fact]
        public void PartialBodyAreaSizesTheUnknownLegsShare()
        {
            double BranchPressure(bool partialArea)
            {
                // run known at both ends, the branch's 4 kg/s unknown
                var branch = Empty(Water(4, 1e5)); branch.MassFlowrate.Value = 4;
                var tee = Make(MethodTypeForTee.PartialFlow, new[] { Water(6, 5e5), Water(10, 4.99e5), branch }, CombiningTypes);
                tee.PartialBodyAreaOnFlow = partialArea;
                tee.CalculatePressureDrop(2, 1);
                return P(branch);
            }
            // the branch's share, sqrt(0.4) of the body's diameter, then the swage out to the branch port
            var share = Make(MethodTypeForTee.PartialFlow, Combining(out _), CombiningTypes);
            Assert.Equal(Math.Sqrt(0.4) * D, share.getPartialBodyDiameter(2), 12);
            Assert.NotEqual(BranchPressure(false), BranchPressure(true), 0);
        }

        [Fact]
        public void ErrorsOfTheTee()
        {
            var allIn = Make(MethodTypeForTee.Miller, new[] { Water(4, 5e5), Water(6, 5e5), Water(10, 5e5) }, new[] { PortType.In, PortType.In, PortType.In });
            Assert.Equal(Resources.PortsAllSameType, Root(Assert.Throws<Exception>(() => allIn.CalculatePressureDrop())));

            Stream outlet;
            var streams = Combining(out outlet);
            streams[0] = Empty(streams[0]);
            streams[0].MassFlowrate.Value = 6;
            var tee = Make(MethodTypeForTee.Miller, streams, CombiningTypes);
            Assert.Equal(Resources.BothPortsNotSetAbort, Root(Assert.Throws<Exception>(() => tee.GetPressureDifference(0, 1))));
        }
    }
}
