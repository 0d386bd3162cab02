using BelneLia.Components.Utilities;
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.CraneMethodLib;
using System;
using System.Runtime.InteropServices;
using BelneLia.Hydraulics.AHResources;
using BelneLia.Hydraulics.Utilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
    //
    //Catgory: Pipe Fitting methods
    //This PipeFitting class is servering as the base class of all PipeFitting class. 
    //It introduces all genernal properties, methods and the default implementation of some methods. 
    [ComVisible(false)]
    abstract public class PipeFitting : IPipeFittings
    {
        //=========================================================================================
        //Set general properties 
        //These properties are initialized from constructor
        protected IPort[] Ports = null;
        //Specifies the number of a fitting's flow ports.
        protected int NoOfPorts;
        //Specifies the pressure drop of the inlet port to the outlet port.
        protected double DP;
        //Specifies the frictional pressure drop of the inlet port to the outlet port.
        protected double DPf;
        //Specifies the accelerational pressure drop of the inlet port to the outlet port.
        protected double DPa;
        //Specifies the gravitational pressure drop of the inlet port to the outlet port.
        protected double DPz;
        //Specifies the enthalpy change of the inlet port to the outlet port.
        protected double DH;
        protected IRealValue EmptyReal = new RealValue();
        // The physical property package
        protected IPhysicalPropertyPackage physicalPropertyPackage;
        //Specifies the type of flash calculation for unknown downstream boundary condition.
        protected FlashType flashType;
        //Specifies the calculation mode for a pipe fitting.
        protected CalculationMode calculationMode;
        //Specifies boundary condition
        protected BoundaryConditionType BCType;
        //Specifies the method used by all method functions. 
        //When this property is set to HTFSMethod, then all calculations for single phase flow will 
        //use HTFS Method. Similarly, when this property is set to CraneMethod, calculations for 
        //single phase flow will use Crane Method.
        protected MethodType methodType;
        //Specifies the calculation accuracy when all methods are invoked.
        //Default value is 0.1%
        protected double requiredAccuracy;
        //save log information
        private IMessageLog log;
        //Specifies the choked flow status
        protected bool isChoked;
        //Specifies the calculation domin, which is the determinant of sign of DP.
        //StepwiseFactor is a parameter and  introduced for simple calculaltion of the following 
        //three examples. In reallife, the fitting itself may be bidirectional. The value can be 1 or -1.
        //  1. For a tee with run connected as port[0] and branch connected as port[1], 
        //     StepwiseFactor of PressureDrop will be 1 for run as inlet and -1 for branch as inlet. 
        //  2. For a fitting with port[0] as the inlet and port[1] as the outlet, StepwiseFactor 
        //     of PressureDrop will be 1 for calculating the pressure drop and -1 for calculating 
        //     the upstream pressure.
        //  3. For a process valve between two pipes, for example pipe#1 and pipe#2, being connected 
        //     with port[0] and port[1] of the valve correspondingly, the StepwiseFactor 
        //     of PressureDrop will be 1 for calculating pipe#2 with pipe#1 as inlet and -1 for 
        //     calculating pipe#1 with pipe#2 as inlet.
        protected double StepwiseFactor;
        /// <summary>
        /// Design makes the checks throw on bad input; any other task makes most of them log and
        /// return false or -1.
        /// </summary>
        protected TaskType task;
        //Specifies the direction of flow rate for calculating acceleration pressure drop.
        protected double FlowDirectionFactor;
        //
        protected int StartPortNo;
        /// <summary>
        /// StartPortNo is the port whose state is known and EndPortNo the one solved for. Both stay
        /// -1 until CheckBoundaryCondition or CalculatePressureDrop(int, int) sets them.
        /// </summary>
        protected int EndPortNo;
        //This flag is always true in this code release
        protected bool sizingWithDefault;
        //
        protected ChokedLocationEnum chokedLocation;
        protected bool checkChoking;
        //
        protected double mCompressibleTransition;
        //
        protected bool mIncludeKineticEnergy;
        //
        protected double mRatedFlowRatio;
        /// <summary>
        /// When this is set, GetPressureDifference delegates to it; CalculatePressureDifference is
        /// used only while it is null.
        /// </summary>
        private IPressureDifferenceMethod PDMethod;
        //=========================================================================================
        //Constructors
        //By default, all the derived classed of PipeFitting must define the potocol 
        //of constructor function like following:
        //     public ClassName(int nPorts) : base(nPorts)
        //                                                {
        //                                                //
        //                                                }
        //This function must be implemented so that it goes to the basic constructor function of 
        //PipeFitting class first and then back to operate in its way. Note that it is strongly 
        //recommended that the specified fitting should not limit the size port array in regards 
        //to 2 ports. Which means any fitting could  have more than 2 ports.
        public PipeFitting(int nPorts)
        {
            InitialiseFitting(nPorts);
            Ports = new Port[nPorts];
            // With fewer than three ports, port 0 is In and port 1 is Out, which needs nPorts to
            // be at least 2.
            if (nPorts < 3)
            {
                this.Ports[0] = new Port();
                this.Ports[0].Type = PortType.In;
                this.Ports[1] = new Port();
                this.Ports[1].Type = PortType.Out;
            }
            else
            {
                // Three or more ports start as Unknown. MakeMassBalance sets the type of the port
                // whose flow it fills, and CheckGeometry wants at least one In and one Out.
                for (int i = 0; i < nPorts; i++)
                {
                    this.Ports[i] = new Port();
                    this.Ports[i].Type = PortType.Unknown;
                }
            }
        }
        //By default, all the derived classed of PipeFitting must define the potocol 
        //of constructor function like following:
        //     public ClassName(params IPort[] refPorts) : base(refPorts)
        //                                                             {
        //                                                              //
        //                                                             }
        public PipeFitting(params IPort[] refPorts)
        {
            // Only the array is new; the port objects are the caller's, so results written to them
            // show there too.
            InitialiseFitting(refPorts.GetLength(0));
            Ports = new IPort[refPorts.GetLength(0)];
            for (int i = 0; i < refPorts.GetLength(0); i++)
            {
                Ports[i] = refPorts[i];
            }
        }
        //#################################################################################################
        // Properties
        // Specifies the number of a fitting's flow ports.
        public int NumberOfPorts
        {
            get
            {
                return NoOfPorts;
            }
            set
            {
                NoOfPorts = value;
            }
        }
        // Specifies the pressure drop of the inlet port to the outlet port.
        public double PressureDrop
        {
            get
            {
                return DP;
            }
            set
            {
                DP = value;
            }
        }
        //Specifies the frictional pressure drop of the inlet port to the outlet port.
        public double FrictionalPressureDrop
        {
            get
            {
                return DPf;
            }
        }
        //Specifies the accelerational pressure drop of the inlet port to the outlet port.
        public double AccelerationalPressureDrop
        {
            get
            {
                return DPa;
            }
        }
        //Specifies the gravitational pressure drop of the inlet port to the outlet port.
        public double GravitationalPressureDrop
        {
            get
            {
                return DPz;
            }
        }
        // Specifies the enthalpy change of the inlet port to the outlet port.
        public double EnthalpyDifference
        {
            get
            {
                return DH;
            }
        }
        //
        public TaskType Task
        {
            get
            {
                return task;
            }
            set
            {
                task = value;
            }
        }
        //Specifies the calculation accuracy when all methods are invoked.
        //Default value is 0.1% and maximum allowed differential of pressure drop 
        //between ports should not be greater than 5%
        public double RequiredAccuracy
        {
            get
            {
                return requiredAccuracy;
            }
            set
            {
                try
                {
                    // The accepted range is 1e-12 to 0.05, for example 0.001 for 0.1%. Both
                    // rejections are caught just below and rethrown as InvalidTol, with the
                    // specific reason as the inner exception.
                    if (value < 0.000000000001)
                    {
                        throw new Exception(Resources.InvalidTolTooSmall);
                    }
                    else if (value > 0.05)
                    {
                        throw new Exception(Resources.InvalidTolTooLarge);
                    }
                    else
                    {
                        requiredAccuracy = value;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(Resources.InvalidTol, ex);
                }
            }

        }
        //
        public IMessageLog LogMessages
        {
            get
            {
                return log;
            }
            set
            {
                log = value;
            }
        }
        //Specifies the method used by all method functions. When this property is set 
        //to HTFSMethod, then all calculations for single phase flow will use HTFS Method. 
        //Similarly, when this property is set to CraneMethod, calculations for single 
        //phase flow will use Crane Method.
        public MethodType MethodPackage
        {
            get
            {
                return methodType;
            }
            set
            {
                methodType = value;
            }
        }
        //Specifies the choked flow status
        public bool IsChoked
        {
            get
            {
                return isChoked;
            }
            set
            {
                isChoked = value;
                if (isChoked)
                {
                    LogStatus("ChokedFlow", StatusType.Warn);
                }
                else
                {
                    // Unchoking clears the whole MessageLogger, but only when its diagnostic is
                    // exactly "ChokedFlow"; other diagnostics are left in place. The bisection
                    // loops reset IsChoked after each choked trial, so this also runs there.
                    if (log is MessageLogger)
                    {
                        MessageLogger mLog = (MessageLogger)log;
                        if (!string.IsNullOrEmpty(mLog.GetDiagnostic()) && mLog.GetDiagnostic().CompareTo("ChokedFlow") == 0) mLog.Clear();
                    }
                }
            }
        }
        //Specifies whether both the inlet and outlet port boundary conditions are known
        public BoundaryConditionType BoundaryCondition
        {
            get
            {
                // Reading this property has side effects. An unknown boundary triggers
                // CheckBoundaryCondition, which may throw in Design and sets flashType,
                // StepwiseFactor and the start and end ports.
                if (BCType == BoundaryConditionType.UnknownBC)
                {
                    CheckBoundaryCondition();
                }
                return BCType;
            }
            set
            {
                // A value set here skips that check, leaving StartPortNo, EndPortNo and
                // StepwiseFactor as they were.
                BCType = value;
            }
        }
        //
        public ChokedLocationEnum ChokedLocation
        {
            get
            {
                return chokedLocation;
            }
        }
        //
        public bool CheckChoking
        {
            get
            {
                return checkChoking;
            }
            set
            {
                checkChoking = value;
            }
        }
        //
        public double CompressibleTransitionFactor
        {
            get
            {
                return mCompressibleTransition;
            }
            set
            {
                mCompressibleTransition = value;
            }
        }
        //
        public bool IncludeKineticEnergy
        {
            get
            {
                return mIncludeKineticEnergy;
            }
            set
            {
                mIncludeKineticEnergy = value;
            }
        }
        //
        public double RatedFlowRatio
        {
            get
            {
                return mRatedFlowRatio;
            }
            set
            {
                mRatedFlowRatio = value;
            }
        }
        //
        public IPressureDifferenceMethod PressureDifferenceMethod
        {
            get
            {
                return PDMethod;
            }
            set
            {
                PDMethod = value;
            }
        }
        //#################################################################################################
        // Methods

        //The Calculate is the main method of the pipe fitting to calculate its 
        //unknown parameter. In general, a pipe fitting is known with either three 
        //basic parameters: mass flowrate, pressure drop, dimension (cross sectional area or 
        //diameter), and its geometry. However, there are some methods can only calculate pressure drop.
        //Besides, if the boundary condition is partially unknown, it is not able to conduct the 
        //calculation with these methods because the calculation is an iteration procedure to 
        //converge the final result. In general, at least three of these four parameters have to
        //be known, they are,
        //1.Two boundary conditions must be specified completely and the third parameter may be 
        //known. In this situation, the pressureDrop and/or dimension will be calculated;
        //2.At least there is one known boundary condition which is located at the correct port, 
        //say, inlet. The mass flowrate, pressureDrop, and dimension must be complete specified. In 
        //this situation, only the another boundary condition will be calculated.

        //Calculation of four parameters including the most three known at random.
        #region Calculate

        //This function calculates the pressure drop of the subject pipe fitting.
        public abstract double CalculatePressureDrop();

        //This function is to calculate the mass flowrate of the subject pipe fitting. 
        public virtual double CalculateMassFlowrate()
        {
            const double multiplier = 5;
            double massFlowrate = 0;
            double error;
            double upperValue;
            double lowerValue;
            double testMaxMass;

            calculationMode = CalculationMode.MassFlowrateMode;
            // Check the boundary conditions
            if (BCType == BoundaryConditionType.UnknownBC)
            {
                CheckBoundaryCondition();
            }
            // The return values are ignored; these calls run for their throws and side effects.
            // With MassFlowrateMode set, a zero DP in Design or any unknown diameter aborts here.
            // CheckGeometry may also set port 1's diameter to port 0's.
            CheckPressureDrop();
            CheckGeometry();

            //  Get an initial value of flowrate
            switch (BCType)
            {
                case BoundaryConditionType.OutletBC:
                case BoundaryConditionType.InletBC:
                    // The first guess comes from the start port and is written into that port's
                    // stream when its flow was unknown.
                    massFlowrate = getInitialMassFlowrate(Ports[StartPortNo]);
                    break;
                case BoundaryConditionType.PartialBC:
                    if (task == TaskType.Design)
                    {
                        LogMessage(MessageLogType.mltError, Resources.PartialBCNotSupported);
                        throw new Exception(Resources.PartialBCNotSupportedFE);
                    }
                    else
                    {
                        // -1 is the failure result outside Design.
                        return -1;
                    }
                default: //UnknownBC
                    LogMessage(MessageLogType.mltError, Resources.CheckingMassFlow);
                    throw new Exception(Resources.CheckingMassFlowFE);
            }

            error = 100;
            // The bracket starts at [0, 5 x guess], with 1000 x guess as the ceiling; a guess of 2
            // gives 10 and 2000. The loop stops on a DP match, or once the bracket is narrower
            // than 0.2 x requiredAccuracy of the current flow. Each pass writes the trial flow
            // into ports 0 and 1 only, where the next CalculatePressureDrop reads it.
            upperValue = multiplier * massFlowrate;
            lowerValue = 0;
            testMaxMass = 1000 * massFlowrate;
            while (error > requiredAccuracy && (upperValue - lowerValue) / massFlowrate >= 0.2 * requiredAccuracy)
            {
                // Calculate Pressure Drop
                double testValue = CalculatePressureDrop();
                error = Math.Abs(1 - testValue / DP);
                if (IsChoked)
                {
                    // A choked trial becomes the ceiling. If it still gives less than the
                    // requested DP, no flow can reach that DP.
                    testMaxMass = massFlowrate;
                    if (Math.Abs(testValue) < Math.Abs(DP))
                    {
                        if (task == TaskType.Design)
                        {
                            LogMessage(MessageLogType.mltError, Resources.InputDPTooLarge);
                            throw new Exception(Resources.InputDPTooLargeFE);
                        }
                        else
                        {
                            return -1;
                        }
                    }
                }
                if (error >= requiredAccuracy)
                {
                    // Too much drop, or choking, makes the trial the upper bound and bisects.
                    // Resetting IsChoked may clear a ChokedFlow log entry.
                    if (Math.Abs(testValue) > Math.Abs(DP) || IsChoked)
                    {
                        upperValue = massFlowrate;
                        massFlowrate = 0.5 * (upperValue + lowerValue);
                        IsChoked = false;
                    }
                    else
                    {
                        // Too little drop raises the lower bound. The step up is the smallest of
                        // 25% of the flow, half the gap to the upper bound, and half the gap to
                        // the ceiling; for flow 4, upper 10 and ceiling 2000 the step is 1.
                        lowerValue = massFlowrate;
                        // the top reached below the answer is raised to the ceiling
                        if ((upperValue - lowerValue) / massFlowrate < 0.2 * requiredAccuracy)
                            upperValue = testMaxMass;
                        double sizingDisplacement = Math.Min(0.25 * massFlowrate,
                                                 Math.Min(0.5 * Math.Abs(upperValue - massFlowrate),
                                                 0.5 * Math.Abs(testMaxMass - massFlowrate)));
                        massFlowrate += sizingDisplacement;
                    }
                }
                //Assume that inlet flowrate is equal to outlet flowrate
                Ports[0].Stream.MassFlowrate.Value = Ports[1].Stream.MassFlowrate.Value = massFlowrate;
            }
            // the ceiling reached below the input pressure drop
            if (error > requiredAccuracy)
            {
                // The bracket closed without matching DP.
                if (task == TaskType.Design)
                {
                    LogMessage(MessageLogType.mltError, Resources.InputDPTooLarge);
                    throw new Exception(Resources.InputDPTooLargeFE);
                }
                return -1;
            }

            // The flow goes into the end port, which is then reflashed at start pressure + DP and
            // start enthalpy + DH.
            updateOtherPort(CalculatedResult.MassFlowrate, massFlowrate);
            return massFlowrate;
        }

        // This function is to calculate the dimension factor of the subject pipe fitting.
        // Dimension Factor is used to secify the ratio between the dimension of pipe 
        // diameter of pipe fitting. It is often used for a pipe fitting with both 
        // inlet and outlet always having a same dimension while the center body has
        // larger dimension.
        public virtual double CalculateDimensionFactor()
        {
            calculationMode = CalculationMode.SizingFactorMode;
            // The body diameter is read before sizing, since CalculateDimension overwrites every
            // port diameter, and it is written back afterwards. For example, body 0.1 and sized
            // 0.08 give 0.8; a failed sizing returns 0 and so gives a factor of 0.
            double bodyDiameter = getBodyDiameter();
            double dia = CalculateDimension();
            updatePortDiameter(bodyDiameter);
            return dia / bodyDiameter;
        }

        //This function is to calculate the dimension of the subject pipe fitting. Here dimension 
        //is used to represent both cross sectional area and diameter.
        //To get the unknown port diameter D, an initial value of D is first taken from the 
        //known port diameter. Based on the initial value of D, the diameter range is then 
        //bisected until the calculated pressure drop matches the specified pressure drop 
        //with the required accuracy.
        public virtual double CalculateDimension()
        {
            double Dc, Dk, Dl;
            double error = 100;
            // This flag gates sizing. It starts true only when the boundary condition is already
            // known, and each check below can turn it false, which skips sizing with
            // SizingCalcAborted and 0.0.
            bool isInitialDPSmaller = BCType != BoundaryConditionType.UnknownBC;

            // A call from Calculate arrives in UnknownMode and runs as plain sizing;
            // CalculateDimensionFactor sets SizingFactorMode beforehand.
            if (calculationMode == CalculationMode.UnknownMode)
                calculationMode = CalculationMode.SizingMode;
            // Check the boundary conditions
            if (calculationMode == CalculationMode.SizingMode
                || calculationMode == CalculationMode.SizingFactorMode)
            {
                if (BCType == BoundaryConditionType.UnknownBC)
                {
                    isInitialDPSmaller = CheckBoundaryCondition();
                }
            }
            if (isInitialDPSmaller)
            {
                // This is true only when DP is nonzero and ports 0 and 1 already differ by |DP|
                // within requiredAccuracy.
                isInitialDPSmaller = CheckPressureDrop();
            }
            if (isInitialDPSmaller)
            {
                isInitialDPSmaller = MakeMassBalance();
            }

            if (isInitialDPSmaller)
            {
                //  Get an initial value of diameter
                Dk = getInitialDiameter();

                //The iteration bisects the range of the diameter
                Dc = 10 * Dk;
                Dl = 0;
                double knownDP = 0;
                while (error > requiredAccuracy && (Dc - Dl) / Dk > 0.2 * requiredAccuracy)
                {
                    //update the D of PipeFitting with the current estimate
                    updatePortDiameter(Dk);
                    CheckGeometry();
                    //Calculate Pressure Drop
                    double testValue = CalculatePressureDrop();
                    error = Math.Abs(1 - testValue / DP);
                    //Check whether error exceed tolerance
                    if (error > requiredAccuracy)
                    {
                        //should set it before the next time calculation
                        if (IsChoked)
                        {
                            // A choked trial diameter is kept and used as a floor for the lower
                            // bound.
                            knownDP = Dk;
                        }
                        // More drop than requested, or choking, means the trial is too small, so
                        // it becomes the lower bound; too little drop makes it the upper bound.
                        if (Math.Abs(testValue) > Math.Abs(DP) || IsChoked)
                        {
                            Dl = Math.Max(Dk, knownDP);
                            Dk = 0.5 * (Dc + Dl);
                            IsChoked = false;
                        }
                        else
                        {
                            Dc = Dk;
                            Dk = 0.5 * (Dc + Dl);
                        }
                    }
                    else
                    {
                        // On a match, both bounds collapse onto Dk so the loop exits.
                        Dc = Dk;
                        Dl = Dk;
                    }
                }
                // the bracket closed without matching the specified pressure drop
                if (error > requiredAccuracy)
                {
                    LogMessage(MessageLogType.mltError, Resources.SizingCalcAborted);
                    return 0.0;
                }
                // Only plain sizing writes the diameter back and reflashes the end port. In
                // SizingFactorMode, CalculateDimensionFactor restores the body diameter instead.
                if (calculationMode == CalculationMode.SizingMode)
                {
                    updateOtherPort(CalculatedResult.Dimension, Dk);
                }
                return Dk;
            }
            else
            {
                LogMessage(MessageLogType.mltError, Resources.SizingCalcAborted);
                return 0.0;
            }
        }

        //This function is the calculation controller of all four kinds of functions. It will check all required
        //variables defined, choke those undefined variables and call that specific function to do the calculation.
        public virtual CalculatedResult Calculate(out double Result)
        {
            try
            {
                const bool IsBCKnown = true;
                const bool IsBCUnknown = false;
                const bool IsDimenKnown = true;
                const bool IsDimenUnknown = false;

                int TotalKnown = 0;
                bool DimensionIsKnown = false;
                bool MassFlowrateIsKnown = false;
                bool BoundaryConditionIsKnown = false;
                int nUnknownStates = 0;
                Result = 0.0;
                calculationMode = CalculationMode.UnknownMode;
                if (BCType == BoundaryConditionType.UnknownBC)
                {
                    CheckBoundaryCondition();
                }
                // Three facts each count once: every port pressure known, the mass balance
                // closable, and every port diameter known.
                for (int i = 0; i < NoOfPorts; i++)
                {
                    if (Ports[i].Stream.GetPhaseByID(0).Pressure.IsUnknown)
                        nUnknownStates++;
                }
                if (nUnknownStates > 0)
                {
                    BoundaryConditionIsKnown = IsBCUnknown;
                }
                else
                {
                    BoundaryConditionIsKnown = IsBCKnown;
                }
                if (BoundaryConditionIsKnown)
                    TotalKnown++;
                // MakeMassBalance may write the missing flow and type into a port, or fall back to
                // CalculateMassFlowrate, so this count can already run a flow solve.
                MassFlowrateIsKnown = MakeMassBalance();
                if (MassFlowrateIsKnown)
                    TotalKnown++;
                nUnknownStates = 0;
                for (int i = 0; i < NoOfPorts; i++)
                {
                    if (Ports[i].Diameter.IsUnknown)
                        nUnknownStates++;
                }
                if (nUnknownStates > 0)
                {
                    DimensionIsKnown = IsDimenUnknown;
                }
                else
                {
                    DimensionIsKnown = IsDimenKnown;
                }
                if (DimensionIsKnown)
                    TotalKnown++;
                // With two facts known, the missing one is solved, checked in the order pressure,
                // flow, dimension. With all three known, a dimension factor is returned, not a
                // pressure drop.
                switch (TotalKnown)
                {
                    case 0:
                        return CalculatedResult.Failed;
                    case 1:
                        return CalculatedResult.Failed;
                    case 2:
                        if (!BoundaryConditionIsKnown)
                        {
                            for (int i = 0; i < NoOfPorts; i++)
                            {
                                if (Ports[i].Stream.GetPhaseByID(0).Pressure.IsUnknown)
                                {
                                    // Only the first port with an unknown pressure is solved;
                                    // FEMPTY from GetPressure reports Failed.
                                    Result = GetPressure(i);
                                    if (Result != RealValue.FEMPTY)
                                        return CalculatedResult.Pressure;
                                    else
                                        return CalculatedResult.Failed;
                                }
                            }
                        }
                        if (!MassFlowrateIsKnown)
                        {
                            Result = CalculateMassFlowrate();
                            return CalculatedResult.MassFlowrate;
                        }
                        else if (!DimensionIsKnown)
                        {
                            // Sizing is offered only for fittings of up to two ports; larger ones
                            // return FEMPTY with Failed.
                            if (NoOfPorts < 3)
                            {
                                Result = CalculateDimension();
                                return CalculatedResult.Dimension;
                            }
                            else
                            {
                                Result = RealValue.FEMPTY;
                                return CalculatedResult.Failed;
                            }
                        }
                        break;
                    case 3:
                        if (NoOfPorts < 3)
                        {
                            Result = CalculateDimensionFactor();
                            return CalculatedResult.DimensionFactor;
                        }
                        else
                        {
                            Result = RealValue.FEMPTY;
                            return CalculatedResult.Failed;
                        }
                    default:
                        LogMessage(MessageLogType.mltError, "It should never be here for CalculationUnknow.");
                        return CalculatedResult.Failed;
                }
                LogMessage(MessageLogType.mltError, "It should never be here for CalculationUnknow.");
                return CalculatedResult.Failed;
            }
            catch (Exception ex)
            {
                // As everywhere in this class, the failure is rethrown with MethodFailed naming
                // the method, and the original is kept as the inner exception.
                throw new Exception(string.Format(Resources.MethodFailed, "PipeFitting.Calculate"), ex);
            }
        }
        #endregion

        //#################################################################################################
        //Subclass of PipeFitting may call these function.
        #region General Public Methods

        //This function is used to get the Index-th port, which is name after it!
        public IPort GetPort(int Index)
        {
            // An out-of-range index returns null instead of throwing.
            if (Index < 0 || Index > Ports.GetLength(0) - 1)
                return null;
            else
                return Ports[Index];
        }

        //This function is used to get the specific type port, which is name after it!
        public IPort GetPortByType(PortType pt)
        {
            int Index = 0;
            try
            {
                // The first port of the requested type wins. NoOfPorts + 100 marks a miss and is
                // overwritten only before the break, so a value above NoOfPorts means none
                // matched.
                for (int i = 0; i < NoOfPorts; i++)
                {
                    if (Ports[i].Type == pt)
                    {
                        Index = i;
                        break;
                    }
                    else
                        Index = NoOfPorts + 100;
                }
                if (Index > NoOfPorts)
                {
                    LogMessage(MessageLogType.mltWarning, Resources.PortTypeNotFound);
                    return null;
                }
                else
                {
                    return Ports[Index];
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "GetPortByType"), ex);
            }
        }

        //The physical property package
        public IPhysicalPropertyPackage PhysicalPropertyPackage
        {
            get
            {
                return physicalPropertyPackage;
            }
            set
            {
                physicalPropertyPackage = value;
            }
        }

        //Return the mass flowrate of the stream attached to the port specified. If the mass flow rate 
        //is not specified, this function will try to calculate mass flow rate first.
        public virtual double GetMassFlowrate(int PortIndex)
        {
            if (CheckPortIndex(PortIndex))
            {
                IRealValue m = Ports[PortIndex].Stream.MassFlowrate;
                // An unknown flow triggers a mass balance that may write it into this port, so the
                // flow is read again afterwards.
                if (m.IsUnknown)
                {
                    if (MakeMassBalance())
                    {
                        m = Ports[PortIndex].Stream.MassFlowrate;
                    }
                }
                return m.Value;
            }
            else return RealValue.FEMPTY;
        }

        //Return the pressure of the stream attached to the port specified.If the pressure 
        //is not specified, this function will try to calculate it first.
        public virtual double GetPressure(int PortIndex)
        {
            double dp;
            double P0 = RealValue.FEMPTY;
            double P1 = RealValue.FEMPTY;
            double P2 = RealValue.FEMPTY;
            try
            {
                if (CheckPortIndex(PortIndex))
                {
                    P0 = Ports[PortIndex].Stream.GetPhaseByID(0).Pressure.Value;
                    if (P0 == RealValue.FEMPTY)
                    {
                        for (int i = 0; i <= NoOfPorts - 2; i++)
                        {
                            for (int j = 1; j <= NoOfPorts - 1; j++)
                            {
                                P1 = Ports[i].Stream.GetPhaseByID(0).Pressure.Value;
                                P2 = Ports[j].Stream.GetPhaseByID(0).Pressure.Value;
                                if (P1 == RealValue.FEMPTY && P2 != RealValue.FEMPTY)
                                {
                                    dp = GetPressureDifference(i, j);
                                    if (dp != RealValue.FEMPTY)
                                    {
                                        P1 = dp + P2;
                                    }
                                }
                                else if (P1 != RealValue.FEMPTY && P2 == RealValue.FEMPTY)
                                {
                                    dp = GetPressureDifference(i, j);
                                    if (dp != RealValue.FEMPTY)
                                    {
                                        P2 = P1 - dp;
                                    }
                                }
                            }
                        }
                        // The result is read from the port again, not from the locals above, so it
                        // reflects only what the pressure-difference calls stored on the port.
                        P0 = Ports[PortIndex].Stream.GetPhaseByID(0).Pressure.Value;
                    }
                    return P0;
                }
                else
                    return RealValue.FEMPTY;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "PipeFitting.GetPressure"), ex);
            }
        }

        //This function gets the pressure difference of two ports of the fitting, PortIndexV and PortIndexH ,
        //by calculating their pressure differnce
        public double GetPressureDifference(int PortIndex1, int PortIndex2)
        {
            try
            {
                if (PDMethod == null)
                {
                    return CalculatePressureDifference(PortIndex1, PortIndex2);
                }
                else
                {
                    return PDMethod.GetPressureDifference(PortIndex1, PortIndex2);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "PipeFitting.GetPressureDifference"), ex);
            }
        }

        //This function gets the pressure difference of two ports of the fitting, PortIndexV and PortIndexH ,
        //by calculating their pressure differnce
        protected virtual double CalculatePressureDifference(int PortIndex1, int PortIndex2)
        {
            double dp = RealValue.FEMPTY;
            try
            {
                if (CheckPortIndex(PortIndex1) && CheckPortIndex(PortIndex2))
                {
                    IRealValue P1 = Ports[PortIndex1].Stream.GetPhaseByID(0).Pressure;
                    IRealValue P2 = Ports[PortIndex2].Stream.GetPhaseByID(0).Pressure;

                    if (!P1.IsUnknown && !P2.IsUnknown)
                    {
                        // The difference is first port minus second, so 500000 and 480000 give
                        // 20000. With a pressure missing, only fittings of up to two ports try
                        // CalculatePressureDrop, and FEMPTY is returned if a port still has no
                        // value.
                        dp = P1.Value - P2.Value;
                    }
                    else if (NoOfPorts < 3)
                    {
                        CalculatePressureDrop();
                        P1 = Ports[PortIndex1].Stream.GetPhaseByID(0).Pressure;
                        P2 = Ports[PortIndex2].Stream.GetPhaseByID(0).Pressure;
                        if (!P1.IsUnknown && !P2.IsUnknown)
                        {
                            dp = P1.Value - P2.Value;
                        }
                    }
                }
                return dp;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "PipeFitting.CalculatePressureDifference"), ex);
            }
        }

        //This function is used to calculate the pressure drop for the pipe fitting with given mass 
        //flowrate from the known port to the unknown port.
        public virtual double CalculatePressureDrop(int unknownPort, int knownPort)
        {
            StartPortNo = knownPort;
            EndPortNo = unknownPort;
            // StepwiseFactor is 1 when the known port has the higher index and -1 otherwise. For
            // example, unknownPort 1 with knownPort 0 gives -1, matching InletBC.
            if (StartPortNo > EndPortNo)
            {
                StepwiseFactor = 1;
            }
            else
            {
                StepwiseFactor = -1.0;
            }
            return CalculatePressureDrop();
        }
        //This function check to see if there is any other port states/values known, then 
        //calculated the Mass flowrate to make the mass balance true.
        public virtual bool MakeMassBalance()
        {
            try
            {
                if (CheckMassFlowrate())
                {
                    double sumMass = 0;
                    double maxMass = 0;
                    int NoOfUnknown = 0;

                    for (int i = 0; i < NoOfPorts; i++)
                    {
                        IRealValue p = Ports[i].Stream.MassFlowrate;
                        if (p.IsUnknown)
                        {
                            NoOfUnknown += 1;
                        }
                        else
                        {
                            // The port type is used as a sign through its integer value, so
                            // sumMass is the signed net flow. A port whose type value is 0 adds
                            // nothing.
                            sumMass += p.Value * (int)Ports[i].Type;
                            if (Math.Abs(p.Value) > maxMass)
                                maxMass = Math.Abs(p.Value);
                        }
                    }

                    // Checking
                    if (NoOfUnknown == 0 && Math.Abs(sumMass) > requiredAccuracy * maxMass)
                    {
                        string s = Resources.InconsistentMassFlow;
                        LogMessage(MessageLogType.mltError, s);
                        if (task == TaskType.Design)
                            throw new Exception(s);
                        else
                        {
                            return false;
                        }
                    }
                    // A largest known flow below requiredAccuracy squared (1e-6 at the default)
                    // counts as no flow. The method returns false and fills in nothing.
                    if (maxMass < requiredAccuracy * requiredAccuracy)
                    {
                        LogMessage(MessageLogType.mltInformation, Resources.ZeroMassFlow);
                        return false;
                    }
                    else if (NoOfUnknown > 1)
                    {
                        string s = Resources.MassBalError;
                        LogMessage(MessageLogType.mltError, s);
                        if (task == TaskType.Design)
                            throw new Exception(s);
                        else
                        {
                            return false;
                        }
                    }
                    for (int i = 0; i < NoOfPorts; i++)
                    {
                        if (Ports[i].Stream.MassFlowrate.IsUnknown)
                        {
                            if (-1 * sumMass != 0)
                            {
                                // The type becomes sign(-sumMass) and the flow |sumMass|, so this
                                // port's signed flow brings the sum to zero. For example, sumMass
                                // = 3 gives type value -1 and flow 3. A zero sum leaves type and
                                // flow as they were.
                                Ports[i].Type = (PortType)Math.Sign(-1 * sumMass);
                                Ports[i].Stream.MassFlowrate.Value = Math.Abs(sumMass);
                            }
                            // The filled port's composition is copied from the other of ports 0
                            // and 1 (from port 0 for any higher index).
                            UpdateStreamCompositions(Ports[i]);
                            break;
                        }
                    }
                    return true;
                }
                else
                {
                    // CheckMassFlowrate found fewer than NoOfPorts - 1 known flows without
                    // throwing, so the flow is solved from the pressure drop instead.
                    double mass = CalculateMassFlowrate();
                    if (mass == RealValue.FEMPTY)
                        return false;
                    else
                        return true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "PipeFitting.MakeMassBalance"), ex);
            }
        }
        private void InitialiseFitting(int nPorts)
        {
            NoOfPorts = nPorts;
            flashType = FlashType.UnknownFlash;
            calculationMode = CalculationMode.UnknownMode;
            BCType = BoundaryConditionType.UnknownBC;
            log = null;
            methodType = MethodType.HTFSMethod;
            // 0.001 is the 0.1% default accuracy.
            requiredAccuracy = 0.001;
            physicalPropertyPackage = null;
            // StepwiseFactor stays 0 until a direction is set, which zeroes DPa and DH in the
            // methods that multiply by it.
            StepwiseFactor = 0;
            FlowDirectionFactor = 1;
            task = TaskType.UnknownTask;
            StartPortNo = -1;
            EndPortNo = -1;
            DH = 0;
            sizingWithDefault = true;
            PressureDifferenceMethod = null;
            chokedLocation = ChokedLocationEnum.DoesNotChoked;
            checkChoking = true;
            mCompressibleTransition = 0.15;
            mIncludeKineticEnergy = true;
            mRatedFlowRatio = 1;
        }
        //This function makes the energy balance over the ports with the stagnation enthalpy of the streams.
        public virtual bool MakeEnergyBalance()
        {
            try
            {
                bool isResult = false;
                isResult = MakeMassBalance();
                if (isResult)
                {
                    bool[] knownState = new bool[NoOfPorts];
                    double energy = 0;
                    double sumEnergy = 0;
                    double maxEnergy = 0;
                    double massFlux;
                    int NoOfUnKnown = 0;
                    int Counter = 0;

                    for (int i = 0; i < NoOfPorts; i++)
                    {
                        // CheckPortState also reflashes each fully known port; Counter is not used
                        // further here.
                        knownState[i] = CheckPortState(i, out Counter);
                        if (!knownState[i])
                        {
                            NoOfUnKnown += 1;
                        }
                        else
                        {
                            // The flow area is pi D^2 / 4, for example 0.007854 for D = 0.1. The
                            // energy of each known port is its stagnation enthalpy times mass
                            // flow, signed by the port type value.
                            massFlux = HTFSUtility.CalculateMassFlux(Ports[i].Stream.MassFlowrate.Value,
                                                        (Math.PI * Math.Pow(Ports[i].Diameter.Value, 2.0) / 4));
                            energy = HTFSUtility.CalculateStagnationSpecificEnthalpy(Ports[i].Stream, massFlux) *
                                        Ports[i].Stream.MassFlowrate.Value;
                            sumEnergy = sumEnergy + (energy * (int)Ports[i].Type);
                            if (Math.Abs(energy) > maxEnergy)
                                maxEnergy = Math.Abs(energy);
                        }
                    }

                    // Checking
                    if (NoOfUnKnown == 0 && Math.Abs(sumEnergy) > requiredAccuracy * maxEnergy)
                    {
                        string s = Resources.InconsistentEnergy;
                        LogMessage(MessageLogType.mltError, s);
                        if (task == TaskType.Design)
                            throw new Exception(s);
                    }
                    else if (NoOfUnKnown == 1)
                    {
                        for (int i = 0; i < NoOfPorts; i++)
                        {
                            if (!knownState[i])
                            {
                                // The one unknown port gets the energy that closes the balance,
                                // passed with its own type sign applied.
                                SetPortStateByEnergy(i, -sumEnergy * (int)Ports[i].Type);
                                break;
                            }
                        }
                        isResult = true;
                    }
                    else
                    {
                        isResult = false;
                    }
                }
                return isResult;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "PipeFitting.MakeEnergyBalance"), ex);
            }
        }

        #endregion

        //#################################################################################################
        //Only subclass of PipeFitting will call these function.
        #region Private Methods
        //Private function to check the stream at the specified port to see if it contains an existing stream and 
        //the port status is valid or not.
        protected virtual bool CheckPortState(int PortIndex, out int Counter)
        {
            bool result = false;
            Counter = 0;
            try
            {
                // An out-of-range index or a port without a stream gives false with Counter 0.
                if (PortIndex < 0 || PortIndex > Ports.GetLength(0) - 1)
                    return result;
                if (Ports[PortIndex].Stream == null)
                {
                    LogMessage(MessageLogType.mltInformation, Resources.PortNeedsStream);
                    return result;
                }
                IPhase P = Ports[PortIndex].Stream.GetPhaseByID(0);
                bool PressureIsKnown = false;
                bool TemperatureIsKnown = false;
                bool VapourFractionIsKnown = false;
                bool EnthalpyIsKnown = false;
                bool EntropyIsKnown = false;

                if (!P.Pressure.IsUnknown)
                {
                    PressureIsKnown = true;
                    Counter += 1;
                }
                // Temperature counts only for a single-phase stream or a mixture. For a
                // single-compound two-phase stream, temperature and pressure are tied, so a vapour
                // fraction below 1 counts in its place.
                if ((Ports[PortIndex].Stream.NumberOfPhases == 1
                    || P.NumberOfCompounds > 1)
                    && !P.Temperature.IsUnknown)
                {
                    TemperatureIsKnown = true;
                    Counter += 1;
                }
                else if (Ports[PortIndex].Stream.NumberOfPhases == 2
                        && !P.MolarVapourFraction.IsUnknown
                        && P.MolarVapourFraction.Value < 1)
                {
                    VapourFractionIsKnown = true;
                    Counter += 1;
                }
                if (!P.Enthalpy.IsUnknown)
                {
                    EnthalpyIsKnown = true;
                    Counter += 1;
                }
                if (!P.Entropy.IsUnknown)
                {
                    EntropyIsKnown = true;
                    Counter += 1;
                }
                // With two or more known values, the stream is reflashed from the first matching
                // pair in this order, pressure pairs first. An unlisted pair, such as enthalpy
                // with entropy, gives false with Counter forced to 1, which CheckBoundaryCondition
                // reads as partial information. PhysicalPropertyPackage must be set before this
                // point.
                if (Counter > 1)
                {
                    result = true;
                    if (PressureIsKnown && TemperatureIsKnown)
                    {
                        physicalPropertyPackage.ReflashStreamWithSameComposition(Ports[PortIndex].Stream, FlashType.PressureTemperature,
                                                        P.Pressure.Value, P.Temperature.Value);
                    }
                    else if (PressureIsKnown && EnthalpyIsKnown)
                    {
                        physicalPropertyPackage.ReflashStreamWithSameComposition(Ports[PortIndex].Stream, FlashType.PressureEnthalpy,
                                                        P.Pressure.Value, P.Enthalpy.Value);
                    }
                    else if (PressureIsKnown && EntropyIsKnown)
                    {
                        physicalPropertyPackage.ReflashStreamWithSameComposition(Ports[PortIndex].Stream, FlashType.PressureEntropy,
                                                        P.Pressure.Value, P.Entropy.Value);
                    }
                    else if (PressureIsKnown && VapourFractionIsKnown)
                    {
                        physicalPropertyPackage.ReflashStreamWithSameComposition(Ports[PortIndex].Stream, FlashType.PressureVapourFraction,
                                                        P.Pressure.Value, P.MolarVapourFraction.Value);
                    }
                    else if (TemperatureIsKnown && EnthalpyIsKnown)
                    {
                        physicalPropertyPackage.ReflashStreamWithSameComposition(Ports[PortIndex].Stream, FlashType.TemperatureEnthalpy,
                                                        P.Temperature.Value, P.Enthalpy.Value);
                    }
                    else if (TemperatureIsKnown && EntropyIsKnown)
                    {
                        physicalPropertyPackage.ReflashStreamWithSameComposition(Ports[PortIndex].Stream, FlashType.TemperatureEntropy,
                                                        P.Temperature.Value, P.Entropy.Value);
                    }
                    else if (EnthalpyIsKnown && VapourFractionIsKnown)
                    {
                        physicalPropertyPackage.ReflashStreamWithSameComposition(Ports[PortIndex].Stream, FlashType.EnthalpyVapourFraction,
                                                        P.Enthalpy.Value, P.MolarVapourFraction.Value);
                    }
                    else
                    {
                        result = false;
                        Counter = 1;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "CheckPortState"), ex);
            }
        }

        //Private function to check the boundary condition at each port of PipeFitting
        protected virtual bool CheckBoundaryCondition()
        {
            try
            {
                int[] Counters = new int[NoOfPorts];
                bool[] knownState = new bool[NoOfPorts];
                // Every port is checked, and reflashed if fully known, but only ports 0 and 1
                // decide the boundary type. A known inlet wins over a known outlet.
                for (int i = 0; i < NoOfPorts; i++)
                {
                    knownState[i] = CheckPortState(i, out Counters[i]);
                }
                if (knownState[0])
                {
                    if (Ports[0].Stream.NumberOfPhases == 1
                        || (Ports[0].Stream.GetPhaseByID(0).NumberOfCompounds) > 1)
                    {
                        // Pressure-temperature is used for single phase or mixtures, and
                        // pressure-enthalpy for a single-compound two-phase stream, where
                        // temperature does not fix the state.
                        flashType = FlashType.PressureTemperature;
                    }
                    else
                    {
                        flashType = FlashType.PressureEnthalpy;
                    }
                    BCType = BoundaryConditionType.InletBC;
                    // These settings match CalculatePressureDrop(1, 0); the outlet branch below
                    // matches CalculatePressureDrop(0, 1).
                    StepwiseFactor = -1.0;
                    StartPortNo = 0;
                    EndPortNo = 1;
                    return true;
                }
                else if (knownState[1])
                {
                    if (Ports[1].Stream.NumberOfPhases == 1
                        || (Ports[1].Stream.GetPhaseByID(1).NumberOfCompounds) > 1)
                    {
                        flashType = FlashType.PressureTemperature;
                    }
                    else
                    {
                        flashType = FlashType.PressureEnthalpy;
                    }
                    BCType = BoundaryConditionType.OutletBC;
                    StepwiseFactor = 1.0;
                    StartPortNo = 1;
                    EndPortNo = 0;
                    return true;
                }
                else
                {
                    // Partial information at port 0 or 1 leaves BCType at PartialBC, which the
                    // BoundaryCondition getter does not recheck. With nothing known, BCType stays
                    // UnknownBC and is checked again on the next access.
                    if ((Counters[0]) > 0 || (Counters[1]) > 0)
                    {
                        flashType = FlashType.UnknownFlash;
                        BCType = BoundaryConditionType.PartialBC;
                        if (task == TaskType.Design)
                        {
                            LogMessage(MessageLogType.mltError, Resources.PartialBCNotSupported2);
                            throw new Exception(Resources.PartialBCNotSupported2);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    flashType = FlashType.UnknownFlash;
                    if (task == TaskType.Design)
                    {
                        LogMessage(MessageLogType.mltError, Resources.NeedsMoreInOutParams);
                        throw new Exception(Resources.NeedsMoreInOutParams);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "CheckBoundaryCondition"), ex);
            }
        }

        //Private function to set the PipeFitting Mass flow rate for "FlowIn" and "FlowOut".
        protected virtual bool CheckMassFlowrate()
        {
            try
            {
                int KnownCounter = 0;
                for (int i = 0; i < NoOfPorts; i++)
                {
                    if (!Ports[i].Stream.MassFlowrate.IsUnknown)
                    {
                        KnownCounter += 1;
                        if (Ports[i].Stream.MassFlowrate.Value < 0.0)
                        {
                            // A negative flow is accepted only in UnknownMode or Simulation, where
                            // it flips FlowDirectionFactor to -1. Nothing in this class sets it
                            // back to 1 after InitialiseFitting, so later calculations on this
                            // object stay reversed.
                            if (calculationMode == CalculationMode.UnknownMode ||
                                task == TaskType.Simulation)
                            {
                                LogMessage(MessageLogType.mltWarning, Resources.ReverseFlowAsymmetryWarning);
                                FlowDirectionFactor = -1.0;
                            }
                            else
                            {
                                LogMessage(MessageLogType.mltError, Resources.ReverseFlowAborted);
                                throw new Exception(Resources.ReverseFlowAborted);
                            }
                        }
                    }
                }
                // All flows but one must be known, for example two of three ports; the one left
                // open is what MakeMassBalance fills.
                if (KnownCounter >= (NoOfPorts - 1))
                    return true;
                else
                {
                    // The error is logged in every task; only Design throws.
                    LogMessage(MessageLogType.mltError, Resources.CheckingMassFlow);
                    if (task == TaskType.Design)
                    {
                        throw new Exception(Resources.CheckingMassFlowFE);
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "CheckMassFlowrate"), ex);
            }
        }
        //Private function to check the value of pipe fitting pressure drop.
        protected virtual bool CheckPressureDrop()
        {
            try
            {
                // DP = 0 means no target drop. That returns false in UnknownMode or outside
                // Design, and throws in Design once a mode is set. Otherwise ports 0 and 1 must
                // differ by |DP| within requiredAccuracy, sign ignored. For DP = 20000 at 0.001,
                // the magnitude must lie between 19980 and 20020.
                if (DP == 0)
                {
                    if (calculationMode == CalculationMode.UnknownMode ||
                        task != TaskType.Design)
                    {
                        return false;
                    }
                    else
                    {
                        LogMessage(MessageLogType.mltError, Resources.NeedDPAndFlowForSizing);
                        throw new Exception(Resources.NeedDPAndFlowForSizingFE);
                    }
                }
                else if (Math.Abs(Math.Abs((Ports[0].Stream.GetPhaseByID(0).Pressure.Value -
                                            Ports[1].Stream.GetPhaseByID(0).Pressure.Value) / DP) - 1) > requiredAccuracy)
                    return false;
                else
                    return true;

            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "CheckPressureDrop"), ex);
            }
        }

        //Private function to check the value of geometry parameters.
        protected virtual bool CheckGeometry()
        {
            try
            {
                int InCounter = 0;
                int OutCounter = 0;
                bool result;

                for (int i = 0; i < NoOfPorts; i++)
                {
                    if (Ports[i].Diameter.IsUnknown)
                    {
                        // An unknown diameter yields false only in UnknownMode or SizingMode; in
                        // every other mode it throws, whatever the task.
                        if (calculationMode == CalculationMode.UnknownMode ||
                            calculationMode == CalculationMode.SizingMode)
                        {
                            return false;
                        }
                        else
                        {
                            string s = Resources.PipeDiamNeeded;
                            LogMessage(MessageLogType.mltError, s);
                            throw new Exception(s);
                        }
                    }
                    else
                    {
                        if (Ports[i].Type == PortType.In)
                        {
                            InCounter += 1;
                        }
                        else if (Ports[i].Type == PortType.Out)
                        {
                            OutCounter += 1;
                        }
                    }
                }
                // Missing an In or an Out port is only logged outside Design, and the method still
                // returns true.
                if (InCounter < 1 || OutCounter < 1)
                {
                    string s = Resources.Need1In1OutPort;
                    LogMessage(MessageLogType.mltError, s);
                    if (task == TaskType.Design)
                    {
                        throw new Exception(s);
                    }
                }
                // Only ports 0 and 1 are compared. Beyond a 0.5% difference, port 1 takes port 0's
                // diameter. For example, 0.1 and 0.1004 are kept, while 0.1 and 0.101 both become
                // 0.1.
                if (Math.Abs((Ports[0].Diameter.Value / Ports[1].Diameter.Value) - 1) > 0.005)
                {
                    LogMessage(MessageLogType.mltInformation, Resources.PipeDiamInconsistent2);
                    Ports[1].Diameter = Ports[0].Diameter;
                }
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "CheckGeometry"), ex);
            }
        }

        //Private function to check the value of geometry parameters.
        protected virtual bool CheckGeometryForSizingMode()
        {
            bool isResult = true;
            for (int i = 0; i < Ports.GetLength(0); i++)
            {
                if (Ports[i].Diameter.IsUnknown)
                {
                    isResult = false;
                    break;
                }
            }

            // Any unknown diameter gives false outside Design or in UnknownMode, and throws
            // otherwise. With all diameters known, CheckGeometry's In/Out and 0.5% checks follow.
            if (!isResult)
            {
                if (calculationMode == CalculationMode.UnknownMode ||
                    task != TaskType.Design)
                    return false;
                else
                {
                    string s = Resources.PortDiamNeededSizing;
                    LogMessage(MessageLogType.mltError, s);
                    throw new Exception(s);
                }
            }

            //check the port diameter and adjust it to a same size if it is larg enough ...
            return CheckGeometry();
        }

        //Checking before DP calculation
        protected bool CheckingForDPCalculation()
        {
            try
            {
                bool result = true;
                // With PressureDropMode set first, CheckGeometry in this class throws on an
                // unknown diameter in every task rather than returning false.
                calculationMode = CalculationMode.PressureDropMode;
                // Check the boundary conditions
                if (BCType == BoundaryConditionType.UnknownBC)
                {
                    result = CheckBoundaryCondition();
                }
                if (!result && task == TaskType.Design)
                    throw new Exception(Resources.SetRightBCs);
                else if (!result && task != TaskType.Design)
                    return false;

                // The order is boundary, then mass balance, then geometry. In Design each failing
                // step throws its own message; otherwise the first failure returns false.
                result = MakeMassBalance();
                if (!result && task == TaskType.Design)
                    throw new Exception(Resources.SetMassFlowRate);
                else if (!result && task != TaskType.Design)
                    return false;

                result = CheckGeometry();
                if (!result && task == TaskType.Design)
                    throw new Exception(Resources.SetBasicGeometry);
                else if (!result && task != TaskType.Design)
                    return false;

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "CheckingForDPCalculation"), ex);
            }
        }

        //This function is used to calculate the pressure loss due to accelration of flow.
        //The Homogeneous Equivalent Density is used while performing this calculation.
        //The Homogeneous Equivalent Density is mixture density of a multiphases fluid,
        //which is defined as the reciprocal of total volume fraction normalized specific volume.
        protected virtual double CalculateDPa(IFlowStream stream0, double MassFlux, double dpf)
        {
            try
            {
                double P = stream0.GetPhaseByID(0).Pressure.Value + dpf;
                double H = stream0.GetPhaseByID(0).Enthalpy.Value;
                IFlowStream stream1 = (IFlowStream)stream0.Clone();
                double dens0;
                double dens;
                double dens2;
                if (methodType == MethodType.HTFSMethod)
                {
                    dens0 = HTFSUtility.CalculateEquivalentDensity(stream0, MassFlux, 0.0);
                }
                else
                {
                    dens0 = Crane.CalculateHomogeneousEquivalentDensity(stream0);
                }
                dens = dens0;
                dens2 = dens0;        //Last time equivlant density from flashing
                double densChange = dens0;
                double dp3 = 0.0;
                // densChange starts at dens0, so at least one pass runs for any positive density.
                // The loop ends once the equivalent density moves less than requiredAccuracy x
                // dens0 between passes.
                while (densChange > requiredAccuracy * dens0)
                {
                    // A negative P is taken as choking. DPa is zeroed and IsChoked is raised,
                    // which also logs the ChokedFlow diagnostic.
                    if (P < 0 || dp3 < 0)  //a negative dp3 flags choked flow
                    {
                        IsChoked = true;
                        DPa = 0.0;
                        break;
                    }

                    // Each pass flashes the clone at the current P and H; stream0 is not written.
                    // With MassFlux 1000, dens0 10 and dens 8, the DPa line below gives 0.5 x 1e6
                    // x (0.125 - 0.1) = 12500 before the two sign factors.
                    physicalPropertyPackage.ReflashStreamWithSameComposition(stream1, FlashType.PressureEnthalpy, P, H);
                    if (methodType == MethodType.HTFSMethod)
                    {
                        dens = HTFSUtility.CalculateEquivalentDensity(stream1, MassFlux, 0.0);
                    }
                    else
                    {
                        dens = Crane.CalculateHomogeneousEquivalentDensity(stream1);
                    }
                    //If it is an outlet port, dens > dens0 and DPa < 0
                    DPa = 0.5 * MassFlux * MassFlux * (1 / dens - 1 / dens0) * StepwiseFactor * FlowDirectionFactor;
                    P = stream0.GetPhaseByID(0).Pressure.Value + dpf + DPa;
                    // Substituting P from the line above, dp3 comes out as dpf x StepwiseFactor x
                    // FlowDirectionFactor. The test at the top of the next pass therefore flags
                    // choking whenever that product is negative.
                    dp3 = (P - stream0.GetPhaseByID(0).Pressure.Value - DPa) * StepwiseFactor * FlowDirectionFactor;
                    // The enthalpy for the next pass uses the end port's diameter, so EndPortNo
                    // must already be set.
                    H = TwoPhaseFlow.Enthalpy(stream0.GetPhaseByID(0).Enthalpy.Value, 0.0, 0.0, MassFlux,
                                                            Ports[EndPortNo].Diameter.Value, 0.0,
                                                            stream1.MassFlowrate.Value,
                                                            dens0, dens, 0.0);
                    densChange = Math.Abs(dens - dens2);
                    dens2 = dens;
                }
                DH = stream1.GetPhaseByID(0).Enthalpy.Value - stream0.GetPhaseByID(0).Enthalpy.Value;
                return DPa;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "CalculateDPa"), ex);
            }
        }

        //This function is used to calculate the enthalpy change due to the homogeneous equivalent
        //density change between the stream at the inlet port and outlet port.
        //Energy decrease due to kinetic energy increase
        //MIn - inlet mass flowrate
        protected void calculateDH(IFlowStream streamIn, double MIn, double dp)
        {
            try
            {
                FlashCalculationLevelEnum FlashLevel = physicalPropertyPackage.FlashLevel;
                // Flashes in this method run at Basic level; the caller's level is put back after
                // the loop.
                physicalPropertyPackage.FlashLevel = FlashCalculationLevelEnum.Basic;
                //
                // stagnantH is the stagnant enthalpy of inlet stream.
                // This stagnant enthalpy will keep constant during Iteration to
                // calcuate DH for more accurate results.
                double stagnantH = HTFSUtility.CalculateStagnationSpecificEnthalpy(streamIn, MIn);
                double MOut;
                double temp3;
                double ratio;
                // Both branches give MOut = MIn x (D0/D1)^2 and scale the inlet kinetic term by
                // (D0/D1)^4; the split only keeps ratio at or below 1. For D0 = 0.1 and D1 = 0.05,
                // ratio is 0.5, MOut is 4 x MIn and the kinetic term grows 16-fold.
                if (Ports[0].Diameter.Value >= Ports[1].Diameter.Value)
                {
                    ratio = Ports[1].Diameter.Value / Ports[0].Diameter.Value;
                    MOut = MIn / Math.Pow(ratio, 2.0);
                    temp3 = (stagnantH - streamIn.GetPhaseByID(0).Enthalpy.Value) / Math.Pow(ratio, 4.0);
                }
                else
                {
                    ratio = Ports[0].Diameter.Value / Ports[1].Diameter.Value;
                    MOut = MIn * Math.Pow(ratio, 2.0);
                    temp3 = (stagnantH - streamIn.GetPhaseByID(0).Enthalpy.Value) * Math.Pow(ratio, 4.0);
                }
                bool isFinished = false;
                // This first guess is an enthalpy, not a difference. It only serves as oldDH on
                // the first pass.
                DH = stagnantH - temp3;
                IFlowStream stream1 = (IFlowStream)streamIn.Clone();
                double P = streamIn.GetPhaseByID(0).Pressure.Value - dp;
                int nIteration = 0;
                double momentum = 0;
                while (!isFinished)
                {
                    nIteration += 1;
                    double oldDH = DH;
                    //Calcualte the kinetic energy
                    if (stream1.NumberOfPhases < 2 || stream1.GetPhaseByType(PhaseType.Vapour) == null)
                    {
                        temp3 = SinglePhaseFlow.MomentumEnergy(MOut, stream1.GetPhaseByID(0).Density.Value);
                    }
                    else
                    {
                        temp3 = TwoPhaseFlow.MomentumEnergyOfMixture(MOut,
                                              stream1.GetPhaseByType(PhaseType.Vapour).MassFraction.Value,
                                              stream1.CombinedLiquidPhase.Density.Value,
                                              stream1.GetPhaseByType(PhaseType.Vapour).Density.Value);
                    }
                    //this status will be used for checking choked flow in outlet port
                    if (temp3 > momentum)
                        momentum = temp3;

                    //Energy decrease due to kinetic energy increase
                    double H = stagnantH - temp3;
                    //calculate and set the properties of port stream
                    physicalPropertyPackage.ReflashStreamWithSameComposition(stream1, FlashType.PressureEnthalpy, P, H);

                    DH = H - streamIn.GetPhaseByID(0).Enthalpy.Value;
                    // The loop stops when either the relative or the absolute change falls below
                    // requiredAccuracy. The absolute test covers a DH near zero, where the ratio
                    // grows without bound.
                    if (Math.Abs(1 - oldDH / DH) < requiredAccuracy ||
                        Math.Abs(DH - oldDH) < requiredAccuracy)
                    {
                        isFinished = true;
                    }
                    // After ten fixed-point passes without settling, the method switches to root
                    // finding. It looks for the outlet enthalpy whose stagnation enthalpy at MOut
                    // equals stagnantH, starting from stagnantH minus the largest kinetic term
                    // seen. Tolerance 1 is absolute, in enthalpy units.
                    if (nIteration > 10)
                    {
                        // Solve numerically as a root finding problem
                        double H2 = stagnantH;
                        double low = 0;
                        double oldH = stagnantH - momentum;
                        bool isFinished2 = false;
                        double evalue = 0;
                        double error = 0;
                        double highValue = 0;
                        int status = 0;
                        int itmethod = 0;
                        double tolerance = 1;
                        while (!isFinished2)
                        {
                            // Rootfinder
                            MathLib.FindRoot(ref status, ref oldH, ref error, ref H2, ref highValue, tolerance, ref low, evalue, ref itmethod, 100);
                            // Following the inline labels, status 2 ends both loops, 3 and 4 abort
                            // with UnknownRoot, and anything else asks for the residual at low.
                            switch (status)
                            {
                                case 2: // Root Found
                                    isFinished2 = true;
                                    isFinished = true;
                                    break;
                                case 3: // Begin Anew
                                case 4:
                                    throw new Exception(Resources.UnknownRoot);
                                default:// Need Function Evaluation
                                    physicalPropertyPackage.ReflashStreamWithSameComposition(stream1, FlashType.PressureEnthalpy, P, low);
                                    temp3 = HTFSUtility.CalculateStagnationSpecificEnthalpy(stream1, MOut);
                                    // A stagnation enthalpy beyond 1.5 x |stagnantH| is not handed
                                    // to the root finder; a stepping search takes over instead.
                                    // Each step moves low up by 0.2 x error from the last point
                                    // below target, and error halves after each overshoot. More
                                    // than 100 steps throws CalcDHDeadLoop.
                                    if (Math.Abs(temp3) < Math.Abs(1.5 * stagnantH))
                                    {
                                        evalue = stagnantH - temp3;
                                    }
                                    else
                                    {
                                        nIteration = 0;
                                        while (Math.Abs(evalue) > tolerance && Math.Abs(H2 - oldH) > tolerance)
                                        {
                                            nIteration += 1;
                                            low = oldH + 0.2 * error;
                                            physicalPropertyPackage.ReflashStreamWithSameComposition(stream1, FlashType.PressureEnthalpy, P, low);
                                            //    # Evaluation
                                            temp3 = HTFSUtility.CalculateStagnationSpecificEnthalpy(stream1, MOut);
                                            evalue = stagnantH - temp3;
                                            if (evalue > 0.0)
                                            {
                                                if (evalue < error)
                                                {
                                                    error = evalue;
                                                }
                                                oldH = low;
                                            }
                                            else
                                            {
                                                error = error * 0.5;
                                                H2 = low;
                                            }
                                            if (nIteration > 100)
                                            {
                                                throw new Exception(Resources.CalcDHDeadLoop);
                                            }
                                        }
                                        isFinished2 = true;
                                        isFinished = true;
                                    }
                                    break;
                            }
                        }
                        DH = low - streamIn.GetPhaseByID(0).Enthalpy.Value;
                    }
                }
                // DH ends as end-port minus start-port. InletBC (StepwiseFactor -1) keeps the
                // sign, OutletBC (+1) negates it, and with no direction set (0) DH becomes 0.
                DH *= -StepwiseFactor;
                physicalPropertyPackage.FlashLevel = FlashLevel;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "calculateDH"), ex);
            }
        }

        //
        protected bool CheckPortIndex(int PortIndex)
        {
            if (PortIndex < 0 || PortIndex > NoOfPorts - 1)
                return false;
            else
                return true;
        }
        //This function calculates adiabatic for an adiabatic energy equation. It identify the 
        //unknwon stream information with energy.  It assume the unknown stream can be isothermal
        //and known enthalpy and IPPP.
        protected void SetPortStateByEnergy(int PortIndex, double Energy)
        {
            double A = RealValue.FEMPTY;
            double M = RealValue.FEMPTY;
            double D = RealValue.FEMPTY;
            double Div = RealValue.FEMPTY;
            double E = RealValue.FEMPTY;
            double E0 = RealValue.FEMPTY;
            FlashType FT = FlashType.UnknownFlash;
            int Counter = RealValue.FEMPTYINT;
            double dens = RealValue.FEMPTY;
            double dens0 = RealValue.FEMPTY;
            double U = RealValue.FEMPTY;
            IPhase P;
            IPort Port;
            IFlowStream stream;

            try
            {
                Port = Ports[PortIndex];
                stream = Port.Stream;
                P = stream.GetPhaseByID(0);
                M = Math.Abs(stream.MassFlowrate.Value);
                A = Math.PI * Port.Diameter.Value * Port.Diameter.Value / 4;
                U = HTFSUtility.CalculateMassFlux(M, A);
                dens = 1000;
                dens0 = 1000;
                E0 = 0;
                // Energy is divided by |mass flow| to give a specific stagnation enthalpy. U is a
                // mass flux, and the first kinetic correction assumes a density of 1000.
                E = Energy / M;
                Div = E - SinglePhaseFlow.MomentumEnergy(U, dens);
                D = 0.0;
                // The state is fixed from pressure, else temperature, else vapour fraction. With
                // none known, the stagnation value is stored as enthalpy with no flash and no
                // kinetic correction.
                if (!P.Pressure.IsUnknown)
                {
                    D = P.Pressure.Value;
                    FT = FlashType.PressureEnthalpy;
                }
                else if (!P.Temperature.IsUnknown)
                {
                    D = P.Temperature.Value;
                    FT = FlashType.TemperatureEnthalpy;
                }
                else if (!P.MolarVapourFraction.IsUnknown)
                {
                    D = P.MolarVapourFraction.Value;
                    FT = FlashType.EnthalpyVapourFraction;
                }
                else
                {
                    P.Enthalpy.Value = E;
                }
                if (FT != FlashType.UnknownFlash)
                {
                    Counter = 0;
                    // dens0 here holds the change of Div between passes. The iteration stops once
                    // that change is within 0.1, or after 100 passes.
                    while (Math.Abs(dens0) > 0.1 && Counter < 100)
                    {
                        Counter += 1;
                        E0 = Div;
                        switch (FT)
                        {
                            case FlashType.PressureEnthalpy:
                            case FlashType.TemperatureEnthalpy:
                                physicalPropertyPackage.ReflashStreamWithSameComposition(stream, FT, D, Div);
                                break;
                            case FlashType.EnthalpyVapourFraction:
                                // For this flash type the argument order is enthalpy, then vapour
                                // fraction.
                                physicalPropertyPackage.ReflashStreamWithSameComposition(stream, FT, Div, D);
                                break;
                        }
                        if (Port.Stream.NumberOfPhases < 2 || stream.GetPhaseByType(PhaseType.Vapour) == null)
                        {
                            Div = E - SinglePhaseFlow.MomentumEnergy(U, stream.GetPhaseByID(0).Density.Value);
                        }
                        else
                        {
                            Div = E - TwoPhaseFlow.MomentumEnergyOfMixture(U,
                                    stream.GetPhaseByType(PhaseType.Vapour).MassFraction.Value,
                                    stream.CombinedLiquidPhase.Density.Value,
                                    stream.GetPhaseByType(PhaseType.Vapour).Density.Value);
                        }
                        dens0 = Div - E0;
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "SetPortStateByEnergy"), ex);
            }
        }
        //This function is used to calculate the pressure drop for the pipe fitting with given mass
        //flowrate. The subclasses provide the calculation.
        protected virtual double calculateDP(IFlowStream stream, double massFlux)
        {
            // The base returns 0. calculateDPWithDownStream evaluates its residual through this
            // method, so a subclass has to override it for that search to find a drop.
            return 0.0;
        }
        // This function calculates dp with known downstream
        // It is virtual function, so parentCalss can overwrite it
        protected virtual double calculateDPWithDownStream(IFlowStream stream, double massFlux)
        {
            try
            {
                IFlowStream streamOut = (IFlowStream)stream.Clone();
                double theDP = 0;
                double P = 0;
                double P0, P2, P4;
                double P5;
                double downstreamPressure = stream.GetPhaseByID(0).Pressure.Value;
                double downstreamEnthalpy = stream.GetPhaseByID(0).Enthalpy.Value;
                bool isFinished = false;
                double v;
                double x, y, workTol;
                double increment_scale = 1.25;
                int status, pid;
                double tol = requiredAccuracy * downstreamPressure;
                int loopcounter = 0;

                // The starting values are P0 = downstream pressure, P5 = 1.99 x P0 and P4 = 2 x P5
                // as the ceiling for trial pressures. For example, 100000 gives 100000, 199000 and
                // 398000. tol is requiredAccuracy x downstream pressure, which is 100 here at the
                // default 0.001.
                P0 = downstreamPressure;
                P2 = P0;
                P5 = 1.99 * P0;
                P4 = 2 * P5;

                x = 0;
                y = 0;
                v = 0;
                status = 0;
                pid = 0;
                workTol = tol;

                while (!isFinished)
                {
                    //Rootfinder
                    MathLib.FindRoot(ref status, ref P0, ref y, ref P5, ref x, workTol, ref P, v, ref pid, 100);

                    switch (status)
                    {
                        case 2: // Root Found
                            isFinished = true;
                            break;
                        case 3: //Begin Anew

                            loopcounter += 1;

                            if ((y > 0) && (x > 0))
                            {
                                P5 = Math.Min(P0, P4);
                                P0 = P2;
                            }
                            else
                            {
                                P0 = P5;
                                P5 = Math.Min(P5 * increment_scale, P4);
                            }

                            if (increment_scale > 1.01)
                            {
                                // The growth step shrinks by a square root on each restart: 1.25,
                                // about 1.118, 1.057, 1.028, 1.014, then about 1.007. It stops
                                // there because 1.007 is no longer above 1.01.
                                increment_scale = Math.Sqrt(increment_scale);
                            }

                            status = 0;
                            pid = 0;
                            // After more than ten restarts the tolerance widens to an absolute
                            // 100. After more than five, a range where P2 is within 10 x
                            // requiredAccuracy of P4 (relative) is accepted, and its midpoint is
                            // used.
                            if (loopcounter > 10)
                            {
                                workTol = 100;
                            }
                            else if ((loopcounter > 5) && ((1 - (P2 / P4)) < (10 * requiredAccuracy)))
                            {
                                string s = Resources.CalcCloseButNotConverged;
                                LogMessage(MessageLogType.mltInformation, s);
                                theDP = 0.5 * (P4 + P2) - downstreamPressure;
                                isFinished = true;
                            }
                            break;
                        case 4: //Unknown Failure
                            throw new Exception(Resources.UnknownRoot);
                        default:    // need function evaluation
                            // Each trial upstream state uses the downstream enthalpy plus the DH
                            // already held. A trial above the ceiling P4 skips the flash and sets
                            // theDP = P - downstream - 10, which makes the residual v exactly 10.
                            double Hout = downstreamEnthalpy + DH;
                            if ((P > P4))
                            {
                                theDP = P - downstreamPressure - 10;
                            }
                            else
                            {
                                physicalPropertyPackage.ReflashStreamWithSameComposition(streamOut, FlashType.PressureEnthalpy, P, Hout);
                                theDP = calculateDP(streamOut, massFlux);
                            }
                            // A choked trial has no usable residual. v is set to FEMPTY, IsChoked
                            // is reset, and the range is pushed upward (P5 grown by
                            // increment_scale, P4 doubled once P5 reaches it) before FindRoot is
                            // restarted.
                            if (IsChoked)
                            {
                                if (status == 0)
                                {
                                    if (P == P0)
                                    {
                                        if (P2 == P0)
                                        {
                                            P2 = P0 + 1.1;
                                        }
                                        else
                                        {
                                            P2 = P0;
                                        }
                                        //drop the downstream pressure until outlet is unchoked.
                                        if (P0 > P5 - 1.2)
                                        {
                                            P5 = Math.Min(P5 * increment_scale, P4);
                                        }
                                        //increase upper limit of input.
                                        if (P5 == P4)
                                        {
                                            P4 *= 2;
                                        }
                                        //try new inlet pressure:
                                        P0 = Math.Min(P * increment_scale, P5 - 1.1);
                                        pid = 0;
                                    }
                                    else
                                    {
                                        P0 = P2 = P5;//back up and retry
                                        P5 = Math.Min(P5 * increment_scale, P4);
                                        pid = 1;
                                        if (P == P4)
                                        {
                                            throw new Exception("Something wrong, contact RLM.");
                                        }
                                    }
                                    //if it is closeing to double values then stop iteration
                                    if (1 - P2 / P4 < 10 * requiredAccuracy)
                                    {
                                        status = 3;
                                        loopcounter = 6;
                                    }
                                }
                                else
                                {
                                    P0 = Math.Min(P, P5);
                                    status = 0;
                                    pid = 1;
                                }
                                IsChoked = false;
                                v = RealValue.FEMPTY; //force another calculation for P with next pressure
                            }
                            else
                            {
                                // The residual is zero when the trial pressure equals the
                                // downstream pressure plus the drop computed at that trial
                                // pressure.
                                v = P - downstreamPressure - theDP;
                                if (v > 0)     //set lower limit of input.
                                {
                                    if (P < P4)  //calculated pressure < higher limit
                                        P5 = P;
                                }
                                else
                                {
                                    if ((P - theDP) < 0)    //trial DP too large
                                    {
                                        // A trial drop larger than the trial pressure lifts the
                                        // ceiling to at least 1.1 x (downstream + theDP). For
                                        // example, downstream 100000 and theDP 150000 give a
                                        // ceiling of at least 275000.
                                        P4 = Math.Max((downstreamPressure + theDP) * 1.1, P4);
                                        P5 = Math.Min(P + theDP, P4);
                                    }
                                    if (v != RealValue.FEMPTY && P > P2)  //lower limit
                                        P0 = P;      // this choice is not optimal
                                }
                            }   // end else than IsChoked
                            break;
                    }   //  end SW
                    // More than eleven restarts ends the search with the midpoint of P0 and P5.
                    // This is logged only as information, so callers get a value rather than an
                    // error.
                    if (loopcounter > 11)
                    {
                        // Did not converge
                        string s = Resources.CalcNotFullyConverged;
                        LogMessage(MessageLogType.mltInformation, s);
                        theDP = 0.5 * (P5 + P0) - downstreamPressure;
                        break;
                    }
                }    //  END WHILE found=false
                return theDP;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "calculateDPWithDownStream"), ex);
            }
        }
        // This function does some checking and then call HTFS calculation funtion:
        //CompressiblePressureCalculation
        protected virtual bool CompressiblePressureCalculation(IFlowStream unknownStream, IFlowStream knownStream,
                                double fittingLength, double stepFactor, double flowFactor)
        {
            return false;
        }
        //This function creat a flow correlation class for this->methodType
        public virtual ICorrelationManager CreateCorrelation(MethodType lMethod, IFlowStream stream)
        {
            return null;
        }
        //Create the PipFlow calculator for incompressible single phase flow
        protected virtual PipeFlowPressureSolver CreateIncompressibleSolver(MethodType lMethod, IFlowStream stream)
        {
            return null;
        }
        //Sudden contract or expand; solved when the swage gives a drop (none when it chokes)
        internal (bool IsReducerSolved, double SwageDpf, double SwageDpa, double SwageDpz)
                SwageCalculation(IFlowStream unknownStream, double unknownDiameter, IFlowStream knownStream, double knownDiameter,
                       MethodType swageMethod, double compressTrans, double stepFactor)
        {
            Swage swage = null;
            bool IsReducerSolved = false;
            double SwageDpf = 0.0;
            double SwageDpa = 0.0;
            double SwageDpz = 0.0;
            // stepFactor 1 means the unknown stream is upstream; any other value treats it as
            // downstream. A larger upstream diameter gives a SuddenContraction, and an equal or
            // smaller one a SuddenEnlargement.
            if (stepFactor == 1)
            {
                double upstreamDiam = unknownDiameter;
                double downstreamDiam = knownDiameter;
                if (upstreamDiam > downstreamDiam)
                {
                    swage = new SuddenContraction(upstreamDiam, downstreamDiam, unknownStream, knownStream);
                }
                else
                {
                    swage = new SuddenEnlargement(upstreamDiam, downstreamDiam, unknownStream, knownStream);
                }
            }
            else
            {
                double upstreamDiam = knownDiameter;
                double downstreamDiam = unknownDiameter;
                if (upstreamDiam > downstreamDiam)
                {
                    swage = new SuddenContraction(upstreamDiam, downstreamDiam, knownStream, unknownStream);
                }
                else
                {
                    swage = new SuddenEnlargement(upstreamDiam, downstreamDiam, knownStream, unknownStream);
                }
            }
            if (swage != null)
            {
                swage.PhysicalPropertyPackage = physicalPropertyPackage;
                swage.MethodPackage = swageMethod;
                swage.CompressibleTransitionFactor = compressTrans;
                // Simulation makes the swage return failures instead of throwing.
                swage.Task = TaskType.Simulation;
                // The unknown flow is erased so the swage's mass balance refills it from the known
                // stream.
                unknownStream.MassFlowrate.Erase();
                swage.CheckChoking = true;
                swage.RequiredAccuracy = RequiredAccuracy;
                swage.IsChoked = false;
                swage.IncludeKineticEnergy = IncludeKineticEnergy;
                int start, end;
                if (stepFactor == 1)
                {
                    // The boundary is set directly, which skips the swage's own check.
                    // CalculatePressureDrop(end, start) then gives StepwiseFactor 1 for stepFactor
                    // 1 and -1 otherwise, the same convention as this fitting.
                    swage.BoundaryCondition = BoundaryConditionType.OutletBC;
                    start = 1; // the inlet for the swage
                    end = 0; // the outlet for the swage
                }
                else
                {
                    swage.BoundaryCondition = BoundaryConditionType.InletBC;
                    start = 0;
                    end = 1;
                }
                double dp = swage.CalculatePressureDrop(end, start);
                // FEMPTY means unsolved and leaves all three parts at 0.
                if (dp != RealValue.FEMPTY)
                {
                    IsReducerSolved = true;
                    SwageDpf = swage.DPf;
                    SwageDpa = swage.DPa;
                    SwageDpz = swage.DPz;
                }
            }

            return (IsReducerSolved, SwageDpf, SwageDpa, SwageDpz);
        }
        //This function is used to provide a specific port diameter value based on  various calculation mode
        //and geometry defined for both calculationMode and fitting type
        protected virtual double getMinimumDiameter()
        {
            // This is the smaller of the first two port diameters; further ports are not
            // considered.
            return Math.Min(Ports[0].Diameter.Value, Ports[1].Diameter.Value);
        }
        //return class type string
        public override string ToString()
        {
            return Resources.FittingPipeFitting;
        }
        //#################################################################################################
        //Helper functions of PipeFitting and its subclasses.
        private double getInitialMassFlowrate(IPort port)
        {
            double result;
            double factor = 0.0;

            if (port.Stream.NumberOfPhases < 2 || port.Stream.GetPhaseByType(PhaseType.Vapour) == null)
            {
                // A known flow is used as is. Otherwise the guess is density x factor x flow area,
                // with factor 10 for vapour, 1 for liquid, and 2 on the homogeneous density for
                // two-phase. For example, density 1000, factor 1 and area 0.0079 give 7.9.
                if (!port.Stream.MassFlowrate.IsUnknown)
                {
                    result = port.Stream.MassFlowrate.Value;
                }
                else
                {
                    if (port.Stream.GetPhaseByID(1).PhaseType == PhaseType.Vapour)
                    {
                        factor = 10;
                    }
                    else
                    {
                        factor = 1;
                    }
                    result = port.Stream.GetPhaseByID(1).Density.Value * factor * HTFSUtility.FlowArea(port.Diameter.Value);
                }
            }
            else
            {
                if (!port.Stream.MassFlowrate.IsUnknown)
                {
                    result = port.Stream.MassFlowrate.Value;
                }
                else
                {
                    factor = 2.0;
                    result = TwoPhaseFlow.HomogeneousEquivalentDensity(port.Stream.CombinedLiquidPhase.Density.Value,
                                                            port.Stream.GetPhaseByType(PhaseType.Vapour).Density.Value,
                                                            port.Stream.GetPhaseByType(PhaseType.Vapour).MassFraction.Value)
                                                            * factor * HTFSUtility.FlowArea(port.Diameter.Value);
                }
            }
            // The guess is written into the port stream before it is returned.
            port.Stream.MassFlowrate.Value = result;
            return result;
        }
        protected void LogMessage(MessageLogType aType, string aMessage)
        {
            // Without a log assigned, messages are dropped; thrown exceptions still carry the
            // text.
            if (log != null)
            {
                log.Add(aType, aMessage);
            }
        }
        protected void LogStatus(string status, int level = 0)
        {
            // Diagnostics only reach a MessageLogger; other IMessageLog types ignore them.
            if (log is MessageLogger)
            {
                ((MessageLogger)log).AddDiagnostic(status, level);
            }
        }
        protected virtual void UpdateStreamCompositions(IPort targetPort)
        {
            // The composition is copied from the other of ports 0 and 1; any port past 1 gets port
            // 0's.
            if (targetPort == Ports[0])
            {
                targetPort.Stream.CopyStreamComposition(Ports[1].Stream);
            }
            else
            {
                targetPort.Stream.CopyStreamComposition(Ports[0].Stream);
            }
        }
        protected virtual double getInitialDiameter()
        {
            double Dk;
            // The guess starts from the known port's diameter; with both known it is 1.
            if (Ports[0].Diameter.IsUnknown)
            {
                Dk = Ports[1].Diameter.Value;
            }
            else if (Ports[1].Diameter.IsUnknown)
            {
                Dk = Ports[0].Diameter.Value;
            }
            else
            {
                Dk = 1;
            }
            return Dk;
        }

        //Set the state of the other port from the calculated result
        protected virtual void updateOtherPort(CalculatedResult ResultType, double Result)
        {
            bool updateTemperature = false;
            double otherP = RealValue.FEMPTY;
            double otherH = RealValue.FEMPTY;
            try
            {
                updateTemperature = false;
                switch (ResultType)
                {
                    case CalculatedResult.Dimension:
                        updatePortDiameter(Result);
                        updateTemperature = true;
                        break;
                    case CalculatedResult.DimensionFactor:
                        updateTemperature = true;
                        break;
                    case CalculatedResult.MassFlowrate:
                        Ports[EndPortNo].Stream.MassFlowrate.Value = Result;
                        updateTemperature = true;
                        break;
                    case CalculatedResult.PressureDrop:
                        DP = Result;
                        updateTemperature = true;
                        break;
                }
                // The end port is reflashed at start pressure + DP and start enthalpy + DH, so
                // both must be end-minus-start values; start 500000 with DP -20000 gives 480000.
                // Result types not listed above change nothing.
                if (updateTemperature)
                {
                    otherP = Ports[StartPortNo].Stream.GetPhaseByID(0).Pressure.Value + DP;
                    otherH = Ports[StartPortNo].Stream.GetPhaseByID(0).Enthalpy.Value + DH;
                    physicalPropertyPackage.ReflashStreamWithSameComposition(Ports[EndPortNo].Stream, FlashType.PressureEnthalpy, otherP, otherH);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "PipeFitting.updateOtherPort"), ex);
            }
        }
        //
        protected virtual void updatePortDiameter(double D)
        {
            try
            {
                // Every port gets the same diameter.
                for (int i = 0; i < NoOfPorts; i++)
                {
                    Ports[i].Diameter.Value = D;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "updatePortDiameter"), ex);
            }
        }
        //for sizing work
        protected virtual double getBodyDiameter()
        {
            try
            {
                // With either diameter unknown, Design throws; otherwise the larger value, floored
                // at 0, is returned.
                if (Ports[0].Diameter.IsUnknown || Ports[1].Diameter.IsUnknown)
                {
                    LogMessage(MessageLogType.mltError, Resources.PipeDiamNeeded);
                    if (task == TaskType.Design)
                    {
                        throw new Exception(Resources.PipeDiamNeededFE);
                    }
                    else
                    {
                        return Math.Max(0.0, Math.Max(Ports[0].Diameter.Value, Ports[1].Diameter.Value));
                    }
                }
                else if (Math.Abs(Ports[0].Diameter.Value / Ports[1].Diameter.Value - 1) > 0.005)
                {
                    // This is the same 0.5% rule as CheckGeometry: port 1 takes port 0's diameter.
                    LogMessage(MessageLogType.mltInformation, Resources.PipeDiamInconsistent);
                    Ports[1].Diameter = Ports[0].Diameter;
                }
                return Ports[0].Diameter.Value;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.MethodFailed, "getBodyDiameter"), ex);
            }
        }
        #endregion

        //Enumeration for indicating which calulation is invoked in a run.
        protected enum CalculationMode
        {
            /// <summary>
            /// The mode decides how the checks react. UnknownMode turns most failures into false,
            /// and SizingMode also lets unknown diameters through CheckGeometry as false.
            /// </summary>
            UnknownMode = 0,
            MassFlowrateMode = 1,
            PressureDropMode = 2,
            SizingMode = 3,
            SizingFactorMode = 4
        }

    }//end of PipeFitting of class

}
