using System;
using Crane = BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Components.Utilities;
namespace BelneLia.Hydraulics.PipeFittingServer
{
    /// <summary>
    /// TaskType enum identifies the task for simulation
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// UnknownTask is 0 and so the value of an unset task. The later members take 1, 2 and 3
        /// implicitly, so inserting a member renumbers every member after it.
        /// </summary>
        UnknownTask = 0,
        Design,
        Checking,
        Simulation,
    }
    /// <summary>
    /// MethodType enum identifies the method to be used to solve model
    /// </summary>
    public enum MethodType
    {
        /// <summary>
        /// Every value is explicit, so reordering the members keeps their numbers. An existing
        /// number must not be given to a new method.
        /// </summary>
        HTFSMethod = 0,
        CraneMethod = 1,
        Crane_HTFSMethod = 2,
        LanroVexMethod = 3,
        AzizGovierFogarasiMethod = 4,
		DuklerMethod = 5,
		DunsRosMethod = 6,
		GregoryAzizMandhaneMethod = 7,
		HagedornBrownMethod = 8,
		LockhartMartinelliMethod = 9,
		OrkiszewskiMethod = 10,
		BeggsBrillMethod = 11,
		TotalPressureMethod = 12,
		IsothermalGasMethod = 13,
        AdiabaticGasMethod = 14,
		PressureCurveMethod = 15,
		StaticFrictionFactorMethod = 16,
		TotalFrictionFactorMethod = 17,
        ContractionExpansionMethod = 18,
        StaticPressureMethod = 19,
		TulsaUnifiedModel2P = 20,
        TulsaUnifiedModel3P = 21,
		DuklerHomogeneousMethod = 22,
		DirectDeltaPMethod = 23,
		PressureRatioMethod = 24,
		PolynomialCurveMethod = 25,
		Crane_ISOMethod = 26,
	}

    /// <summary>
    /// MillerChart enum identifies the X axis in Miller Chart
    /// </summary>
    enum MillerKFactor
    {
        /// <summary>
        /// With no access modifier this enum is internal to the assembly.
        /// </summary>
        K13 = 0,
        K23 = 1,
        K31 = 2,
        K32 = 3,
    }
    [System.Runtime.InteropServices.ComVisible(false)] 
    public enum PortType : int
    {
        /// <summary>
        /// The sign gives the direction: Out is -1 and In is 1. 0, the default, is Unknown.
        /// </summary>
        Out = -1,
        Unknown = 0,
        In = 1,
    }
	public enum CalculatedResultCode : int
	{
		/// <summary>
		/// 0 means success, so a default CalculatedResultCode reads as success.
		/// </summary>
		calculatedSuccessfully	= 0,
		prevCheckInhibitSimulation	= 1,
		portStreamConflicts	= 2,
		physPropExtraPhyProp = 3,
		physPropMissingNeededProperty = 4,
		physPropNoData = 5,
		physPropBadData = 6,
		physPropInvalidPhase = 7,
		physPropUnknown = 8,
		newtonUnknown = 9,
		newtonBadPartialDerivative	= 10,
		newtonNotConverged = 11,
		newtonHang = 12,
		newtonIterationLimit = 13,
		newtonBadArgument = 14,
		newtonBadHeight = 15,
		valveInletAngle = 16,
		stdcalcinputNull = 17,
		stdcalcmissingReynoldsAccuracy = 18,
		stdcalclowReynoldsAccuracy = 19,
		stdcalcliquidVelocityAccuracy = 20,
		stdcalcgasVelocityAccuracy = 21,
		stdcalcmanyIterations = 22,
		stdcalcmanyKFactors = 23,
		stdcalcbadFormula = 24,
		stdcalcbadFlow = 25,
		stdcalcbadFrictionFactor = 26,
		stdcalcbadPhysicalProperties = 27,
		stdcalcnotConverging = 28,
		stdcalcnoSolution = 29,
		stdcalcphysicalPropertyError = 30,
		stdcalcpartialMassTransfer = 31,
		stdcalcreverseMassTransfer = 32,
		stdcalcslugFlow = 33,
		stdcalccannotDetermineFrictionFactor = 34,
		stdcalcnegativeSourcing = 35,
		stdcalcnopressureDrop = 36,
		stdcalcmaxFlowOnlyPressure = 37,
		stdcalcmaxFlowPressureTemperature	= 38,
		stdcalcmaxFlowPressureMachNo = 39,
		stdcalcbadNewton = 40,
		stdcalcbadIncompressible = 41,
		stdcalcbadDIN2913Combos = 42,
		stdcalcbadSpec = 43,
		stdcalcbadCoker = 44,
		stdcalclowFrictionFactor = 45,
		stdcalchighFrictionFactor = 46,
		stdcalcfmErrorKnownFittingException = 47,
		stdcalcfmErrorType	= 48,
		stdcalcmaxFlowTemperature = 49,
		stdcalcfmErrorMin = 50,
		stdcalcoutletPipePressureErrorMax = 51,
		stdcalcbadTransition = 52,
		stdcalccannotReachTargetPressure = 53,
		stdcalctargetPressureReached = 54,
		stdcalcfmErrorMax = 55,
		stdcalcFlagToIncreaseSolverRange  = 56,
        /// <summary>
        /// The values run without gaps up to 120, so a new code takes the next free number.
        /// </summary>
        rtstdcalccannotcalculatedifferentialpressure = 57,
        rtstdcalccannotcalculaterealtimeflowrate = 58,
        rtstdcalcbadratedmassflowrate = 59,
        rtstdcalcbadActualmassflowrate = 60,
        rtstdcalcbadAperture = 61,
        rtstdcalcbadUpstreamPressure = 62,
        rtstdcalcbadDensity = 63,
        rtstdcalcupstreampressurenotvalid = 64,
        rtstdcalcsuperheatedvapourbodyupstream = 65,
        rtstdcalcvaldiantion = 66,
        avail = 67,
        wetsteam = 68,
        highchoke = 69,
        /// <summary>
        /// Refer to this code by its number wherever letter case is lost, since nonPositivePressure
        /// (89) differs from it only in case.
        /// </summary>
        nonpositivepressure = 70,
        headmismatch = 71,
        hydropt = 72,
        mediauptype = 73,
        diffupstreampressure = 74,
        diffactualmassflow = 75,
        dewao = 76,
        dewr = 77,
        dorf = 78,
        Cd = 79,
        fittingnotext = 80,
        nohead = 81,
        noflow = 82,
        invalidstreamtype = 83,
        invalidstreamcargo = 84,
        missingStuff = 85,
        badFormula = 86,
        badArgument = 87,
        badDimension = 88,
        nonPositivePressure = 89,
        zeroPDrop = 90,
        doesNotSolve = 91,
        badRelStream = 92,
        VoidSolveFlow = 93,
        ThrottleGreaterThanOne = 94,
        negVelocity = 95,
        freezing = 96,
        badBeta = 97,
        badWidth = 98,
        negHead = 99,
        negFlow = 100,
        badBF = 101,
        expansionCrossSectionalArea = 102,
        errorMaterial = 103,
        negFF = 104,
        noStdFF = 105,
        notChOil = 106,
        logError = 107,
        SrcSnkFail = 108,
        ChokeNotCalc = 109,
        badHead = 110,
        badPressure = 111,
        SolverFail = 112,
        noDimension = 113,
        noDimFactor = 114,
        noMassFlowRate = 115,
        ChokeNotImp = 116,
        FlowNotCalc = 117,
        CheckError = 118,
        LossError = 119,
        LengthDs = 120,
    }
    /// <summary>
    /// Defines properties and methods required to support pipe fitting behaviour
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IPipeFittings
	{
		//============================================================================================
		#region Methods of ModelBase
		//============================================================================================
        /// <summary>
        /// Returns the objects port specified by port number
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        IPort GetPort(int Index);

        /// <summary>
        /// Returns the objects port specified by port type
        /// </summary>
        /// <param name="portType"></param>
        /// <returns></returns>
        IPort GetPortByType(PortType portType);

		/// <summary>
		/// Calculates mass flow rate
		/// </summary>
		/// <returns></returns>
		double CalculateMassFlowrate();

		/// <summary>
		/// Calculates physical property of object
		/// </summary>
		/// <returns></returns>
		double CalculatePressureDrop();

		/// <summary>
		/// Calculates physical property of object
		/// </summary>
		/// <param name="unknownPort"></param>
		/// <param name="knownPort"></param>
		/// <returns></returns>
		double CalculatePressureDrop(int unknownPort, int knownPort);

		/// <summary>
		/// Calculates physical property of object
		/// </summary>
		/// <returns></returns>
		double CalculateDimension();

        /// <summary>
        /// Calculates physical property of object
        /// </summary>
        /// <returns></returns>
        double CalculateDimensionFactor();

		/// <summary>
		/// Gets mass flow rate of port
		/// </summary>
		/// <param name="PortIndex"></param>
		/// <returns></returns>
		double GetMassFlowrate(int PortIndex);

		/// <summary>
		/// Gets pressure of port
		/// </summary>
		/// <param name="PortIndex"></param>
		/// <returns></returns>
		double GetPressure(int PortIndex);

		/// <summary>
		/// Gets pressure different between two ports
		/// </summary>
		/// <param name="PortIndex1"></param>
		/// <param name="PortIndex2"></param>
		/// <returns></returns>
		double GetPressureDifference(int PortIndex1, int PortIndex2);

		/// <summary>
		/// Method used to calculate pressure difference in range of pressure curve methods
		/// </summary>
		IPressureDifferenceMethod PressureDifferenceMethod
		{
			get;
			set;
		}

		/// <summary>
		/// Checks whether object makes mass balance
		/// </summary>
		/// <returns></returns>
		bool MakeMassBalance();

		/// <summary>
		/// Checks whether object makes energy balance
		/// </summary>
		/// <returns></returns>
		bool MakeEnergyBalance();

		/// <summary>
		/// Checks whether all essential information for calculation has been defined
		/// </summary>
		/// <param name="Result"></param>
		/// <returns></returns>
		CalculatedResult Calculate(out double Result);

		#endregion

		//============================================================================================
		#region Properties of ModelBase
		//============================================================================================

		/// <summary>
		/// Identifies the reality of task i.e. whether simulation,design or checking 
		/// </summary>
		TaskType Task
		{
			get;
			set;
		}

		/// <summary>
		/// Identifies the method package used to calculate model
		/// </summary>
		MethodType MethodPackage
		{
			get;
			set;
		}

		/// <summary>
		/// Represents accuracy required for solver to solve model
		/// </summary>
		double RequiredAccuracy
		{
			get;
			set;
		}

		/// <summary>
		/// Represents pressure drop,delta p  that 'model' object have to calculate or work on.
		/// </summary>
		double PressureDrop
		{
			get;
			set;
		}

		/// <summary>
		/// Returns frictional drop of fitting model
		/// </summary>
		double FrictionalPressureDrop
		{
			// The frictional, accelerational and gravitational drops and the enthalpy difference
			// are get-only: callers can read them but cannot set them through this interface.
			get;
		}

		/// <summary>
		/// Returns acceleration drop of fitting model
		/// </summary>
		double AccelerationalPressureDrop
		{
			get;
		}

		/// <summary>
		/// Returns gravitationaldrop of fitting model
		/// </summary>
		double GravitationalPressureDrop
		{
			get;
		}

		/// <summary>
		/// Return sthe enthalpy difference between two ports of a fitting
		/// </summary>
		double EnthalpyDifference
		{
			get;
		}

		/// <summary>
		/// Represents logmessages pointer.
		/// </summary>
		IMessageLog LogMessages
		{
			get;
			set;
		}

		/// <summary>
		/// Returns total port count of fittings
		/// </summary>
		int NumberOfPorts
		{
			get;
		}

		/// <summary>
		/// Supplies the physical property package to objects
		/// </summary>
		IPhysicalPropertyPackage PhysicalPropertyPackage
		{
			get;
			set;
		}

        /// <summary>
        /// Property used to determine whether nozzle is choked or not, DEWR SIMULATION INTERFACE
        /// </summary>
        bool IsChoked
        {
            // IsChoked can be set from outside as well as read, while ChokedLocation is read-only.
            set;
            get;
        }

        /// <summary>
        /// Represents an valve open and closed for real time. DEWR SIMULATION INTERFACE
        /// </summary>
        BoundaryConditionType BoundaryCondition
        {
            get;
            set;
        }
        
        /// <summary>
        /// Represents whether valve downstream is choked. DEWR SIMULATION INTERFACE
        /// </summary>
        ChokedLocationEnum ChokedLocation
        {
            get;
        }

        /// <summary>
        /// Bool to set whether choked location needs to be checked.
        /// </summary>
        bool CheckChoking
        {
            get;
            set;
        }

		/// <summary>
		/// Represents compressible transition factor
		/// </summary>
		double CompressibleTransitionFactor
		{
			get;
			set;
		}
        bool IncludeKineticEnergy
        {
            set;
            get;
        }
		#endregion
	}
}
