// Stand-in for the simulator host: the property package that flashes stand-in streams (not the real host).
using System;
using BelneLia.Hydraulics.PropertyUtilities;

namespace ThermoStandIn
{
    /// <summary>
    /// Flashes a stand-in stream from two specifications. With ideal gases and incompressible liquids and
    /// no phase change, h = Cp (T - T0) + (P - P0) v_liquid and s = Cp ln(T/T0) - R_gas ln(P/P0) per kg of
    /// stream, so each flash is solved in closed form. A vapour-fraction flash is not supported.
    /// </summary>
    public class PropertyPackage : IPhysicalPropertyPackage
    {
        public FlashCalculationLevelEnum FlashLevel { get; set; }

        public void ReflashStreamWithSameComposition(IFlowStream stream, FlashType flashType, double spec1, double spec2)
        {
            Stream s = (Stream)stream;
            double cp = s.TotalCp, v = s.LiquidVolume, rg = s.GasConstant;
            double p, t;
            switch (flashType)
            {
                case FlashType.PressureTemperature:
                    p = spec1; t = spec2;
                    break;
                case FlashType.PressureEnthalpy:
                    p = spec1; t = Phase.T0 + (spec2 - (p - Phase.P0) * v) / cp;
                    break;
                case FlashType.PressureEntropy:
                    p = spec1; t = Phase.T0 * Math.Exp((spec2 + rg * Math.Log(p / Phase.P0)) / cp);
                    break;
                case FlashType.TemperatureEnthalpy:
                    if (v == 0) throw new NotSupportedException("The enthalpy of an ideal gas does not fix its pressure.");
                    t = spec1; p = Phase.P0 + (spec2 - cp * (t - Phase.T0)) / v;
                    break;
                case FlashType.TemperatureEntropy:
                    if (rg == 0) throw new NotSupportedException("The entropy of an incompressible liquid does not fix its pressure.");
                    t = spec1; p = Phase.P0 * Math.Exp((cp * Math.Log(t / Phase.T0) - spec2) / rg);
                    break;
                default:
                    throw new NotSupportedException("The stand-in fluid model has no phase change: " + flashType + " is not supported.");
            }
            s.SetState(p, t);
        }
    }
}
