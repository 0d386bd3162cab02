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
        /// <summary>
        /// 10 kg/s through 0.1 m gives G ≈ 1273 kg/m²s and Head ≈ 812 Pa.
        /// </summary>
        static readonly double Head = Math.Pow(10 / (Math.PI / 4 * D * D), 2) / (2 * 998);   // the combined 10 kg/s

        /// <summary>A tee of water: flows (kg/s, null unknown), port types and diameters; port states given where a flow is.</summary>
        static TeeJunction Make(MethodTypeForTee method, Stream[] streams, PortType[] types, double d0 = D)
        {
            var tee = new TeeJunction(TeeAngle.PlaneAngle90Degree, method) { PhysicalPropertyPackage = Package };
            for (int i = 0; i < 3; i++)
            {
                tee.GetPort(i).Stream = streams[i];
                // Only port 0 takes d0; the other two ports stay at D.
                tee.GetPort(i).Diameter.Value = i == 0 ? d0 : D;
                tee.GetPort(i).Type = types[i];
            }
            return tee;
        }

        /// <summary>
        /// Ports 0 and 2 are known inlets of 6 and 4 kg/s, with the branch 100 Pa higher. Port 1
        /// knows only its 10 kg/s.
        /// </summary>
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
            // 0.36 is (1 - q)^2, and q*q is the branch's 0.16.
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
                // Combining ports 0 and 2 into port 1 must make a Standard tee.
                var tee = Make(method, Combining(out outlet), CombiningTypes);
                Assert.Equal(TeeType.Standard, tee.Style);
                // main to main: the run loses K heads of the combined flow, and its static pressure also falls by the
                // velocity change from 6 to 10 kg/s (1 - 0.36 heads); the branch's 4 kg/s rise to 10 (1 - 0.16 heads)
                Assert.Equal((run + 0.64) * Head, tee.GetPressureDifference(0, 1), 3);

                // CalculatePressureDrop sets the unknown outlet from the run, then solves the branch leg from it
                var streams = Combining(out outlet);
                var fresh = Make(method, streams, CombiningTypes);
                fresh.CalculatePressureDrop();
                // The outlet pressure is port 0's 5 bar less the run difference, so each
                // difference is inlet minus outlet.
                Assert.Equal(5e5 - (run + 0.64) * Head, P(outlet), 3);
                Assert.Equal(P(outlet) + (branch + 0.84) * Head, P(streams[2]), 3);
                Assert.Equal((branch + 0.84) * Head, fresh.GetPressureDifference(2, 1), 3);
            }
        }

        [Fact]
        public void DividingTeeAndYJunction()
        {
            // dividing: 10 kg/s in at port 0, 6 out of the run, 4 out of the branch (q = 0.4)
            var run = Empty(Water(6, 1e5)); run.MassFlowrate.Value = 6;
            var branch = Empty(Water(4, 1e5)); branch.MassFlowrate.Value = 4;
            var tee = Make(MethodTypeForTee.Miller, new[] { Water(10, 5e5), run, branch }, new[] { PortType.In, PortType.Out, PortType.Out });
            // One inlet feeding two outlets gives the Reverse style.
            Assert.Equal(TeeType.Reverse, tee.Style);
            // the losses less the velocity change from 10 kg/s to 6 (1 - 0.36 heads) and to 4 (1 - 0.16 heads)
            Assert.Equal((0.04 - 0.64) * Head, tee.GetPressureDifference(0, 1), 3);
            Assert.Equal((0.89 - 0.84) * Head, tee.GetPressureDifference(0, 2), 3);

            // an anti-Y: the branch port is the common inlet and divides between ports 0 and 1
            var leg0 = Empty(Water(4, 1e5)); leg0.MassFlowrate.Value = 4;
            // leg1's flow is left unset, and the tee must give it the remaining 6 kg/s.
            var leg1 = Empty(Water(6, 1e5));
            var y = Make(MethodTypeForTee.Gardel, new[] { leg0, leg1, Water(10, 5e5) }, new[] { PortType.Out, PortType.Out, PortType.In });
            Assert.Equal(TeeType.AntiY, y.Style);
            y.CalculatePressureDrop();
            // each leg loses pressure, less its recovery from 10 kg/s to its own flow
            Assert.True(P(leg0) < 5e5 + 0.84 * Head && P(leg1) < 5e5 + 0.64 * Head);
            Assert.Equal(6, leg1.MassFlowrate.Value, 9);
        }

        [Fact]
        public void IdealFlowTradesPressureForEachPortsOwnVelocity()
        {
            // dividing, equal 0.1 m ports: 12 kg/s in at 6 bar, 7 and 5 out; Bernoulli with each port's flow
            var tee = new TeeJunction(TeeAngle.Standard45Deg, MethodTypeForTee.IdealFlow) { PhysicalPropertyPackage = Package };
            var outs = new[] { Empty(Water(7, 1e5)), Empty(Water(5, 1e5)) };
            outs[0].MassFlowrate.Value = 7; outs[1].MassFlowrate.Value = 5;
            var streams = new[] { Water(12, 6e5), outs[0], outs[1] };
            for (int i = 0; i < 3; i++)
            {
                tee.GetPort(i).Stream = streams[i];
                tee.GetPort(i).Diameter.Value = D;
                tee.GetPort(i).Type = i == 0 ? PortType.In : PortType.Out;
            }
            tee.CalculatePressureDrop();
            // G is 1528 kg/m²s in and 891 out at 7 kg/s, so (2 334 500 - 794 400)/1996 ≈ 771.6 Pa
            // of rise. The 5 kg/s port (G ≈ 637) rises 966.5 Pa.
            Assert.Equal(600771.6, P(outs[0]), 1);
            Assert.Equal(600966.5, P(outs[1]), 1);

            // combining through a 0.08 m branch into a 0.15 m run: the branch leg gives one answer from either end
            var outlet = Empty(Water(9, 1e5)); outlet.MassFlowrate.Value = 9;
            var inlets = new[] { Water(5, 4e5), outlet, Water(4, 4.02e5) };
            var combining = new TeeJunction(TeeAngle.Standard60Deg, MethodTypeForTee.IdealFlow) { PhysicalPropertyPackage = Package, BodyDiameter = 0.15 };
            for (int i = 0; i < 3; i++)
            {
                combining.GetPort(i).Stream = inlets[i];
                combining.GetPort(i).Diameter.Value = i == 2 ? 0.08 : 0.15;
                combining.GetPort(i).Type = i == 1 ? PortType.Out : PortType.In;
            }
            // The branch has 4 kg/s through 0.08 m (G ≈ 796) and the outlet 9 kg/s through 0.15 m
            // (G ≈ 509), so (633 300 - 259 400)/1996 ≈ 187.3 Pa, with the branch below the outlet.
            // This is computed before the outlet is solved.
            Assert.Equal(-187.3, combining.GetPressureDifference(2, 1), 1);
            combining.CalculatePressureDrop();
            Assert.Equal(187.3, P(outlet) - P(inlets[2]), 1);
        }

        [Fact]
        public void APortSmallerThanTheBodyGoesThroughASwage()
        {
            Stream outlet;
            var equal = Make(MethodTypeForTee.Miller, Combining(out outlet), CombiningTypes);
            double dpEqual = equal.GetPressureDifference(0, 1);

            var narrowIn = Combining(out outlet);
            // Port 0 at 0.08 m, narrower than the 0.1 m body, is the only change from the tee
            // above.
            var tee = Make(MethodTypeForTee.Miller, narrowIn, CombiningTypes, 0.08);
            double dp = tee.GetPressureDifference(0, 1);

            // the run inlet first widens from 0.08 m to the body through a sudden enlargement
            var widened = Empty(narrowIn[0]);
            var swage = new SuddenEnlargement(0.08, D, Water(6, 5e5), widened) { PhysicalPropertyPackage = Package };
            double swageDp = swage.CalculatePressureDrop();
            // The swage's result is a rise, so the narrow tee's difference is the equal one less
            // that rise, within 0.5 Pa.
            Assert.Equal(dpEqual - swageDp, dp, 0);
        }

        [Fact]
        public void PartialBodyAreaSizesTheUnknownLegsShare()
        {
            // Returns the branch pressure solved from port 1, with or without the partial body
            // area.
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
            // The branch carries 4 of the 10 kg/s, so its share of the body area is 0.4, a
            // diameter of about 0.0632 m.
            Assert.Equal(Math.Sqrt(0.4) * D, share.getPartialBodyDiameter(2), 12);
            Assert.NotEqual(BranchPressure(false), BranchPressure(true), 0);

            // with every port known, the pressure difference takes the same partial body from the branch
            double solved = BranchPressure(true);
            var known = Make(MethodTypeForTee.PartialFlow, new[] { Water(6, 5e5), Water(10, 4.99e5), Water(4, solved) }, CombiningTypes);
            known.PartialBodyAreaOnFlow = true;
            // Port 1 minus port 2 must reproduce the solved branch pressure to three decimal
            // places.
            Assert.Equal(solved - 4.99e5, known.GetPressureDifference(1, 2), 3);

            // no flow at any port: the whole body, no swage, and no pressure difference
            var still = Empty(Water(1, 1e5)); still.MassFlowrate.Value = 0;
            var idle = Make(MethodTypeForTee.PartialFlow, new[] { Water(0, 5e5), still, Water(0, 5e5) }, CombiningTypes);
            idle.PartialBodyAreaOnFlow = true;
            Assert.Equal(D, idle.getPartialBodyDiameter(2));
            Assert.Equal(0, idle.GetPressureDifference(0, 1));
            // The unknown outlet takes the inlets' 5 bar exactly.
            Assert.Equal(5e5, P(still));
        }

        [Fact]
        public void ErrorsOfTheTee()
        {
            var allIn = Make(MethodTypeForTee.Miller, new[] { Water(4, 5e5), Water(6, 5e5), Water(10, 5e5) }, new[] { PortType.In, PortType.In, PortType.In });
            // Three inlets and no outlet are refused.
            Assert.Equal(Resources.PortsAllSameType, Root(Assert.Throws<Exception>(() => allIn.CalculatePressureDrop())));

            Stream outlet;
            var streams = Combining(out outlet);
            // Port 0 keeps its flow but loses its state, so both port 0 and port 1 lack a
            // pressure.
            streams[0] = Empty(streams[0]);
            streams[0].MassFlowrate.Value = 6;
            var tee = Make(MethodTypeForTee.Miller, streams, CombiningTypes);
            // Asking for the difference between two ports whose states are both unset aborts.
            Assert.Equal(Resources.BothPortsNotSetAbort, Root(Assert.Throws<Exception>(() => tee.GetPressureDifference(0, 1))));
        }
    }
}
