/*
 * Builds valve fittings from an integer type code and a set of named properties. GetProperties
 * supplies default common and type-specific properties for a code. CreateFitting reads those same
 * names back, together with the two port streams, to construct the matching valve, so the names in
 * both methods must stay in step. AvailableTypes lists display names in ValveType order, so a list
 * index equals the enum value.
 */
using System.Linq;

using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    public class ValveFactory
    {
        #region Enumerations

        /// <summary>
        /// Values run from 0 to 3 and are the integer codes passed to GetProperties and
        /// CreateFitting.
        /// </summary>
        public enum ValveType { BallValve = 0, ButterflyValve, GateValve, GlobeValve }
        #endregion

        /// <summary>
        /// Returns list of available valve types as strings.
        /// </summary>
        public static string[] AvailableTypes()
        {
            return new string[] {AHResources.Resources.FittingBallValve,
                            AHResources.Resources.FittingButterflyValve,
                            AHResources.Resources.FittingGateValve,
                            AHResources.Resources.FittingGlobeValve};
        }

        /// <summary>
        /// Returns a FittingProperties object containing default constant properties
        /// for the given valve type.
        /// </summary>
        public static FittingProperties GetProperties(int intValve)
        {
            // Every valve gets pipe diameter, throat diameter and inlet angle defaults; a code
            // outside the enum receives only these.
            FittingProperties property = new FittingProperties();

            FittingProperty prop = new FittingProperty("PipeDiam", 1, 0.2);
            property.AddCommonProperty(prop);

            prop = new FittingProperty("ThroatDiam", 1, 0.2);
            property.AddCommonProperty(prop);

            prop = new FittingProperty("InletAngle", 1, 0);
            property.AddCommonProperty(prop);

            if (intValve == (int)ValveType.GateValve)
            {
                // Gate and globe valves both default to an opening of 1.
                prop = new FittingProperty(AHResources.Resources.ValveOpening, 1, 1);
                property.AddSpecificProperty(prop);
            }
            else if (intValve == (int)ValveType.GlobeValve)
            {
                prop = new FittingProperty(AHResources.Resources.ValveOpening, 1, 1);
                property.AddSpecificProperty(prop);
            }
            else if (intValve == (int)ValveType.BallValve)
            {
                // Ball valves default to an opening angle of 90 and a blind angle of 10.
                prop = new FittingProperty(AHResources.Resources.OpeningAngle, 1, 90);
                property.AddSpecificProperty(prop);
                prop = new FittingProperty(AHResources.Resources.BlindAngle, 1, 10);
                property.AddSpecificProperty(prop);
            }
            else if (intValve == (int)ValveType.ButterflyValve)
            {
                // Butterfly valves default to an opening angle of 90 and a disc-to-pipe diameter
                // ratio of 1.
                prop = new FittingProperty(AHResources.Resources.OpeningAngle, 1, 90);
                property.AddSpecificProperty(prop);
                prop = new FittingProperty(AHResources.Resources.DiscToPipeDiameterRatio, 1, 1);
                property.AddSpecificProperty(prop);
            }

            return property;
        }


        /// <summary>
        /// Creates a valve fitting of the passed type from the property and stream
        /// information in the passed collections.
        /// </summary>
        public static PipeFitting CreateFitting(int thisType, FittingProperties fProps, StreamCollection fStreams)
        {
            // Each lookup uses the same name GetProperties added, so the properties must come from
            // a matching set.
            FittingProperty prop = fProps.GetCommonByName("PipeDiam");
            double p = prop.Value;

            prop = fProps.GetCommonByName("ThroatDiam");
            double t = prop.Value;

            prop = fProps.GetCommonByName("InletAngle");
            double tilt = prop.Value;

            // The first stream goes to port 1 and the second to port 2.
            IFlowStream port1 = fStreams.Item(0);
            IFlowStream port2 = fStreams.Item(1);

            if (thisType == (int)ValveType.GateValve)
            {
                prop = fProps.GetSpecificByName(AHResources.Resources.ValveOpening);
                double opening = prop.Value;

                return new GateValve(p, t, tilt, opening, port1, port2);
            }
            else if (thisType == (int)ValveType.GlobeValve)
            {
                prop = fProps.GetSpecificByName(AHResources.Resources.ValveOpening);
                double opening = prop.Value;

                return new GlobeValve(p, t, tilt, opening, port1, port2);
            }
            else if (thisType == (int)ValveType.BallValve)
            {
                prop = fProps.GetSpecificByName(AHResources.Resources.OpeningAngle);
                double angle = prop.Value;

                prop = fProps.GetSpecificByName(AHResources.Resources.BlindAngle);
                double blind = prop.Value;

                BallValve ball = new BallValve(p, t, tilt, angle, port1, port2);
                // The blind angle is not a constructor argument, so it is set on the new instance.
                ball.BlindAngle = blind;
                return ball;
            }
            else if (thisType == (int)ValveType.ButterflyValve)
            {
                prop = fProps.GetSpecificByName(AHResources.Resources.OpeningAngle);
                double angle = prop.Value;

                prop = fProps.GetSpecificByName(AHResources.Resources.DiscToPipeDiameterRatio);
                double ratio = prop.Value;

                // The butterfly valve takes the pipe diameter, disc ratio and opening angle; the
                // throat diameter and inlet angle read above are not passed.
                return new ButterflyValve(p, ratio, angle, port1, port2);
            }


            // An unmatched type code returns null.
            return null;
        }
    } 
}
