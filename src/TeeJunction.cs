/*
 * Models a three-port tee as a pipe fitting. Ports 0 and 1 are the main run and port 2 is the
 * branch, as the correlation loading in TeeCalculation shows. The flow direction of each port
 * classifies the tee as Standard, Reverse, Y or AntiY. That classification is cached in teeType
 * and picks the body diameter, the Miller port roles and the pivot port. A pressure drop is walked
 * from a port with a known state to one without: an optional swage from the known port to the body
 * diameter, then the tee correlation solved by a pipe-flow solver, then an optional swage out to
 * the unknown port's own diameter. Each step adds its friction, acceleration and gravity parts to
 * DPf, DPa and DPz, and a choke check on the unknown port ends the walk.
 */
using BelneLia.Hydraulics.FluidFlow;
using BelneLia.Hydraulics.FluidFlowInterfaceAndEnum;
using System;
using BelneLia.Hydraulics.PropertyUtilities;
using BelneLia.Hydraulics.CraneMethodLib;
using BelneLia.Hydraulics.HTFSMethodLib;
using BelneLia.Hydraulics.TeeJunctionMethodLib;
using BelneLia.Components.Utilities;


namespace BelneLia.Hydraulics.PipeFittingServer
{
	/// <summary>
	/// Tee fitting with exactly three ports, created by base(3). Its classification (teeType) is
	/// computed lazily and then reused, so port directions should be settled before the first
	/// pressure-drop call.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class TeeJunction : PipeFitting, ITeeJunction, IPipeFittings
	{

		#region Constructor, Fields, Properties

		/// <summary>
		/// initialiseTee runs first so that every default is in place, then the caller's angle and
		/// method overwrite the two defaults it set.
		/// </summary>
		public TeeJunction(TeeAngle Angle, MethodTypeForTee TeeMethod) : base(3)
		{
			initialiseTee();
			m_Theta = Angle;
			teeMethod = TeeMethod;
		}

		/// <summary>
		/// Builds a 90-degree plane tee that uses the IdealFlow method, the defaults from
		/// initialiseTee.
		/// </summary>
		public TeeJunction()
			: base(3)
		{
			initialiseTee();
		}
		
		/// <summary>
		/// Nominal tee angle; getTeeAngle turns it into degrees seen from the main inlet.
		/// </summary>
		private TeeAngle m_Theta;
		public TeeAngle Theta
		{
			get { return m_Theta; }
            set { m_Theta = value; }
		}

		/// <summary>
		/// Cached classification from setTeeType. TeeType.None means the tee is not yet classified
		/// and triggers classification on the next use.
		/// </summary>
		private TeeType teeType;
		/// <summary>
		/// Read-only. The first read classifies the tee from its port directions, which may run a
		/// mass balance. Any failure, including an all-same-direction tee, is rethrown wrapped with
		/// an unknown-style message.
		/// </summary>
		public TeeType Style
		{
			get
			{
				try
				{
					if (teeType == TeeType.None)
					{
						setTeeType();
					}
					return teeType;
				}
				catch (Exception ex)
				{
					throw new Exception(AHResources.Resources.UnknownStyle, ex);
				}
			}
		}

		/// <summary>
		/// Chooses the correlation and solver setup in TeeCalculation, and whether PortNeedsSwage
		/// compares against the body diameter at all.
		/// </summary>
		private MethodTypeForTee teeMethod;
		public MethodTypeForTee MethodType
		{
			get { return teeMethod; }
            set { teeMethod = value; }
		}

		/// <summary>
		/// Set by setTeeType for Y and AntiY tees. CalculatePressureDrop() then pivots on branch
		/// port 2 instead of on the Miller main ports.
		/// </summary>
		private bool isYJunction;

		/// <summary>
		/// Swage Calculation Method
		/// </summary>
		private MethodType mSwageMethod;
		/// <summary>
		/// Method handed to every SwageCalculation call made when a port diameter differs from the
		/// tee body diameter.
		/// </summary>
		public MethodType SwageCalculationMethod
		{
			get
			{
				return mSwageMethod;
			}
			set
			{
				mSwageMethod = value;
			}
		}

		/// <summary>
		/// transition factor
		/// </summary>
		private double mSwageTransitionFactor;
		/// <summary>
		/// Passed unchanged to every SwageCalculation call; the default is 0.15.
		/// </summary>
		public double SwageTransitionFactor
		{
			get
			{
				return mSwageTransitionFactor;
			}
			set
			{
				mSwageTransitionFactor = value;
			}
		}

		/// <summary>
		/// body diameter
		/// </summary>
		private double mBodyDiameter;
		/// <summary>
		/// Write-only. getBodyDiameter uses this value unless it is negative, in which case a port
		/// diameter chosen by tee type is used instead.
		/// </summary>
		public double BodyDiameter
		{
			set
			{
				mBodyDiameter = value;
			}
		}

		/// <summary>
		/// for miller method
		/// </summary>
		private MillerChartExtrapolationType mMillerExtrap;
		/// <summary>
		/// Read only by TeeCalculation, and only when the Miller main-side or main-main correlation
		/// is built.
		/// </summary>
		public MillerChartExtrapolationType MillerChartExtrapolation
		{
			get
			{
				return mMillerExtrap;
			}
			set
			{
				mMillerExtrap = value;
			}
		}

		private bool mMillerAreaLtd;
		/// <summary>
		/// Passed as AreaLimited to the Miller correlations; other methods ignore it.
		/// </summary>
		public bool MillerChartAreaLimited
		{
			get
			{
				return mMillerAreaLtd;
			}
			set
			{
				mMillerAreaLtd = value;
			}
		}

		/// <summary>
		/// flag for Partial Body Area On
		/// </summary>
		private bool mPartialBodyAreaOnFlow;
		/// <summary>
		/// Has effect only with the PartialFlow method on Standard or Y tees. There, swaged port
		/// diameters come from getPartialBodyDiameter instead of the full body diameter.
		/// </summary>
		public bool PartialBodyAreaOnFlow {
			get { return mPartialBodyAreaOnFlow; }
			set { mPartialBodyAreaOnFlow = value; }
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Classifies the tee from port directions and returns whether a mass balance holds. If
		/// port 0 and port 1 share a direction, it is a Y or AntiY tee, depending on the branch.
		/// Otherwise an inflowing branch makes it Standard and an outflowing branch makes it
		/// Reverse. For example, In/Out/In gives Standard. If the balance fails, or the branch
		/// direction is still unknown, teeType is left as None.
		/// </summary>
		private bool setTeeType()
		{
			bool isMassBalanced = true;

			//mass balance
			if (Ports[0].Type == PortType.Unknown || Ports[1].Type == PortType.Unknown || Ports[2].Type == PortType.Unknown)
			{
				// A mass balance is needed only when some direction is undetermined, because
				// directions follow from the balanced flows.
				isMassBalanced = this.MakeMassBalance();
			}

			if (isMassBalanced)
			{
				 
				// Equal main-run directions force the branch to carry the whole opposite flow.
				if (Ports[0].Type == Ports[1].Type)
				{
					//anti Y junction also uses same procedure as Y junction
				    isYJunction = true;
					// Three ports with the same direction cannot balance mass, so this is logged
					// and thrown before any type is stored.
					if (Ports[2].Type == Ports[0].Type)
					{
                        string message = AHResources.Resources.PortsAllSameType;
						LogMessage(MessageLogType.LogOperError, message);
						throw new Exception(message);	
					}
					if (Ports[2].Type == PortType.In)
					{
						teeType = TeeType.AntiY;
					}
					else
					{
						teeType = TeeType.Y;						
					}
				}
				else if (Ports[2].Type == PortType.In)
				{
					teeType = TeeType.Standard;					
				}
				else if (Ports[2].Type == PortType.Out)
				{
					teeType = TeeType.Reverse;		
				}
 
			}
			return isMassBalanced;
		}

		/// <summary>
		/// Calculates the pressure difference using the ideal flow method
		/// </summary>
		private double calculateDPWithIdealFlow(int port1, int port2)
		{
			try
			{
				double dp = 0;
				int knownPort;
				int unknownPort;
				int portState;
				// CheckPortState decides which argument is the known side. If port1 has no set
				// state, port2 is assumed known.
				if (CheckPortState(port1, out portState))
				{
					knownPort = port1;
					unknownPort = port2;
				}
				else
				{
					knownPort = port2;
					unknownPort = port1;
				}
				double kArea = HTFSUtility.FlowArea(Ports[knownPort].Diameter.Value);
				double uArea = HTFSUtility.FlowArea(Ports[unknownPort].Diameter.Value);
				IFlowStream kStream = Ports[knownPort].Stream;
				IFlowStream uStream = Ports[unknownPort].Stream;
				//assignment
				double oldDensity = Crane.CalculateHomogeneousEquivalentDensity(kStream);
				double densityChange = oldDensity;
				double outDensity = oldDensity;
				double kPressure = kStream.GetPhaseByID(0).Pressure.Value;
				double kMassFlux = HTFSUtility.CalculateMassFlux(kStream.MassFlowrate.Value, kArea);
				double unknownMassFlux = HTFSUtility.CalculateMassFlux(uStream.MassFlowrate.Value, uArea);
				double kEnthalpy = kStream.GetPhaseByID(0).Enthalpy.Value;

				// The known-side head uses the starting density throughout; only the unknown-side
				// head is updated with each new density.
				double uPressureDrop = 0.5 * kMassFlux * kMassFlux / oldDensity;
				double kPressureDrop = 0.5 * unknownMassFlux * unknownMassFlux / outDensity;
				double uPressure = 0;

				double momentum, uEnthalpy, newDensity;

				momentum = SinglePhaseFlow.MomentumEnergy(unknownMassFlux, outDensity);

				// Starting densityChange at the full density guarantees at least one reflash pass.
				while (densityChange > requiredAccuracy * oldDensity)
				{
					uPressure = kPressure + uPressureDrop - kPressureDrop;
					uEnthalpy = kEnthalpy - momentum; 

					physicalPropertyPackage.ReflashStreamWithSameComposition(uStream, FlashType.PressureEnthalpy, uPressure, uEnthalpy);
					newDensity = Crane.CalculateHomogeneousEquivalentDensity(uStream);
					kPressureDrop = 0.5 * unknownMassFlux * unknownMassFlux / newDensity;
					densityChange = Math.Abs(newDensity - outDensity);
					outDensity = newDensity;
					momentum = SinglePhaseFlow.MomentumEnergy(unknownMassFlux, newDensity); //calculate with new Outdensity
				}


				// The sign is normalised so the result is always pressure at port1 minus pressure
				// at port2, whichever side was known.
				if (knownPort == port1)
				{
					dp = kPressure - uPressure;
				}
				else
				{
					dp = uPressure - kPressure;
				}
				return dp;
			}
			catch (Exception ex)
			{
				throw new Exception(String.Format(AHResources.Resources.MethodFailed, "TeeJunction.calculateDPWithIdealFlow"), ex);
			}
		}
       
		/// <summary>
		/// getMillerPorts
		/// </summary>
		private void getMillerPorts(out int Port3, out int Port2)
		{
			if (teeType == TeeType.Standard)
			{		
				if (Ports[0].Type == PortType.Out)
				{
					Port3 = 0;
					Port2 = 1;
				}
				else
				{
					Port3 = 1;
					Port2 = 0;
				}
			}
			else if (teeType == TeeType.Reverse)
			{			
				if (Ports[0].Type == PortType.In)
				{
					Port3 = 0;
					Port2 = 1;
				}
				else
				{
					Port3 = 1;
					Port2 = 0;	
				}
			}
			else
			{
				throw new Exception(AHResources.Resources.UnknownTeeType1);
			}
		}

		/// <summary>
		/// Sets every default. It reads Ports[0], so it depends on the base constructor having
		/// created the three ports. The body diameter starts as port 0's diameter, which keeps
		/// getBodyDiameter's port fallback from applying unless a negative value is set later.
		/// </summary>
		void initialiseTee()
		{
			m_Theta = TeeAngle.PlaneAngle90Degree;
			teeType = TeeType.None;
			teeMethod = MethodTypeForTee.IdealFlow;
			mMillerAreaLtd = false;
			mMillerExtrap = MillerChartExtrapolationType.ExtrapolationOff;
			isYJunction = false;
			mSwageMethod = PipeFittingServer.MethodType.HTFSMethod;
			mSwageTransitionFactor = 0.15;
			mBodyDiameter = Ports[0].Diameter.Value;
		}

		//get tee angle to use to calc the tee angle (actually this should be from the individual port)
		double getTeeAngle(int inlet)
		{
			double teeAngle = RealValue.FEMPTY;
			try
			{
				switch (m_Theta)
				{
					case TeeAngle.Standard30Deg:
						teeAngle = 30.0;
						break;
					case TeeAngle.Standard45Deg:
						teeAngle = 45.0;
						break;
					case TeeAngle.Standard60Deg:
						teeAngle = 60.0;
						break;
					case TeeAngle.Reverse120Deg:
						teeAngle = 120.0;
						break;
					case TeeAngle.Reverse135Deg:
						teeAngle = 135.0;
						break;
					case TeeAngle.Reverse150Deg:
						teeAngle = 150.0;
						break;
					default:
						teeAngle = 90.0;
						break;
				}
				if (inlet == 0)
				{
					return teeAngle;
				}
				else
				{
					return 180 - teeAngle ;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(AHResources.Resources.UnknownTeeAngle + ex);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns false only when a port diameter is unknown in unknown or sizing mode, so the
		/// caller can skip quietly. In any other mode an unknown diameter is logged and thrown. A
		/// tee without at least one inlet and one outlet is logged, but it throws only for design
		/// tasks.
		/// </summary>
		protected override bool CheckGeometry()
		{
			bool result = true;
			int inlets = 0;
			int outlets = 0;

			for (int i = 0; i < NoOfPorts; i++)
			{
				if (Ports[i].Diameter.IsUnknown)
				{
					if (this.calculationMode == CalculationMode.UnknownMode || this.calculationMode == CalculationMode.SizingMode)
					{
						return false;
					}
					else
					{
                        string message = AHResources.Resources.PipeDiamNeeded;
						LogMessage(MessageLogType.LogOperError, message);
						throw new Exception(message);	
					}
				}
				if (Ports[i].Type == PortType.In)
				{
					inlets++;
				}
				else if (Ports[i].Type == PortType.Out)
				{
					outlets++;
				}
			}
			if (inlets < 1 || outlets < 1)
			{
                string message = AHResources.Resources.Need1In1OutPort;
				LogMessage(MessageLogType.LogOperError, message);
				if (task == TaskType.Design)
				{
					throw new Exception(message);					
				}
			}
			return result;
		}

		/// <summary>
		/// Computes the pressure change between the two given ports, walking from knownPort to
		/// unknownPort. It writes the computed state into the unknown port's stream. The result is
		/// inlet pressure minus outlet pressure, so a loss is positive. DPf, DPa and DPz are reset
		/// first and then accumulate the swage and tee contributions.
		/// </summary>
		public override double CalculatePressureDrop(int unknownPort, int knownPort)
		{
			double result = 0;
			DPf = 0.0;
			DPa = 0.0;
			DPz = 0.0;
			bool isMassBalanced = true;
			try
			{

				if (teeType == TeeType.None)
				{
					isMassBalanced = setTeeType();
				}

				if (!isMassBalanced)
				{
					throw new Exception(AHResources.Resources.UnknownTeeType2);
				}

				// Two ports with the same direction have no flow path through the tee between
				// them. In non-design tasks this returns 0 after logging.
				if (Ports[unknownPort].Type == Ports[knownPort].Type)
				{
                    string message = AHResources.Resources.UndefDPCalcs;
					LogMessage(MessageLogType.LogError, message);
					if (task == TaskType.Design)
					{
						throw new Exception(message);	
					}
					return result;
				}

				//dummy
				IPort portUnknown = null;
				IPort portKnown = null;

				double unknownArea = 0.0;
				int initPortIndex = unknownPort, finalPortIndex = knownPort;

				//now we calculate the whole tee pressure drop thing
				//we go back to the main port from the branch
				//need dummy to save inlet stream of tee stuff
				//start with  unknown - known port again
				portUnknown = this.Ports[unknownPort];
				portKnown = this.Ports[knownPort];

				if (portUnknown == null || portKnown == null) return result;
				double stepFraction = 1.0;
				// Walking backwards from an outlet to an inlet flips the sign of every step.
				// Example: known inlet at 200 kPa, computed outlet at 190 kPa gives dp = -10, and
				// -10 × -1 = 10 kPa of loss.
				if (Ports[initPortIndex].Type == PortType.Out && Ports[finalPortIndex].Type == PortType.In)
				{
					stepFraction = -1.0;
				}

				//need this bit for body diameter resolution:

				//change 'to' port directly without swage, ie do swage seperately
				IFlowStream InletStreamOriginal = portKnown.Stream;
				// The known stream is cloned so the swage and tee can change the intermediate
				// state without altering the known port.
				IFlowStream InletStream = (IFlowStream)InletStreamOriginal.Clone();
				double InletDiameter = portKnown.Diameter.Value;

				// When the known port is narrower or wider than the body, a swage first moves its
				// state onto the body diameter. That body state becomes the tee's inlet.
				if (PortNeedsSwage(finalPortIndex))
				{
					InletDiameter = getBodyDiameter();

					//do the swage first:
					var swageResult = this.SwageCalculation(InletStream, InletDiameter, InletStreamOriginal, portKnown.Diameter.Value, this.SwageCalculationMethod, this.SwageTransitionFactor, stepFraction);
					if (swageResult.IsReducerSolved)
					{
						double dp = InletStream.GetPhaseByID(0).Pressure.Value - InletStreamOriginal.GetPhaseByID(0).Pressure.Value;
						result = result + (dp * stepFraction);
						DPf += swageResult.SwageDpf;
						DPa += swageResult.SwageDpa;
						DPz += swageResult.SwageDpz;
					}
				}

				//then try to do the tee
				//dont need to do the swage as it is done above
				if (PortNeedsSwage(initPortIndex))
				{
					IFlowStream tempStream = (IFlowStream)portUnknown.Stream.Clone();
					double tempDia = getBodyDiameter();

					if (MethodType == MethodTypeForTee.PartialFlow && PartialBodyAreaOnFlow)
					{
						if (teeType == TeeType.Standard || teeType == TeeType.Y)
						{
							tempDia = getPartialBodyDiameter(initPortIndex);
						}
					}

					var teeResult = this.TeeCalculation(initPortIndex, tempStream, tempDia, finalPortIndex, InletStream, InletDiameter, stepFraction);
					if (teeResult.IsTeeSolved)
					{
						double dp = tempStream.GetPhaseByID(0).Pressure.Value - InletStream.GetPhaseByID(0).Pressure.Value;
						result = result + (dp * stepFraction);
						DPf += teeResult.TeeDpf;
						DPa += teeResult.TeeDpa;
						DPz += teeResult.TeeDpz;

						IFlowStream unknownStream = portUnknown.Stream;
						// This second swage runs only when the tee step solved, so an unsolved tee
						// leaves the unknown port's stream unchanged.
						var swageResult = this.SwageCalculation(unknownStream, portUnknown.Diameter.Value, tempStream, tempDia, this.SwageCalculationMethod, this.SwageTransitionFactor, stepFraction);

						if (swageResult.IsReducerSolved)
						{
							double dp2 = unknownStream.GetPhaseByID(0).Pressure.Value - tempStream.GetPhaseByID(0).Pressure.Value;
							result = result + (dp2 * stepFraction);
							DPf += swageResult.SwageDpf;
							DPa += swageResult.SwageDpa;
							DPz += swageResult.SwageDpz;
						}
					}

				}
				else
				{
					// if no need to swage:
					var teeResult = this.TeeCalculation(initPortIndex, portUnknown.Stream, portUnknown.Diameter.Value, finalPortIndex, InletStream, InletDiameter, stepFraction);

					if (teeResult.IsTeeSolved)
					{
						double dp = portUnknown.Stream.GetPhaseByID(0).Pressure.Value - InletStream.GetPhaseByID(0).Pressure.Value;
						result = result + (dp * stepFraction);
						DPf += teeResult.TeeDpf;
						DPa += teeResult.TeeDpa;
						DPz += teeResult.TeeDpz;
						

					}
				}
				unknownArea = HTFSUtility.FlowArea(portUnknown.Diameter.Value);

				// Choking is judged at the unknown port's flow area, and its direction gives the
				// reported choke location.
				if (checkChoking)
				{
					this.IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(this.physicalPropertyPackage,portUnknown.Stream,unknownArea);
				}
				if (this.IsChoked)
				{
					if (portUnknown.Type == PortType.Out)
					{
						this.chokedLocation = ChokedLocationEnum.Outlet;
					}
					else
					{
						this.chokedLocation = ChokedLocationEnum.Inlet;
					}
				}
			}

			catch (Exception ex)
			{
				throw new Exception(String.Format(AHResources.Resources.MethodFailed, "TeeJunction.CalculatePressureDrop"), ex);
			}
			return result;
		}

		/// <summary>
		/// Finds which ports lack a state and computes the one pressure difference that fixes them.
		/// It always runs a mass balance first. If every port is set, it returns 0. If no port is
		/// set, it throws. For Standard and Reverse tees, the Miller Port3 is one end of the pair;
		/// for Y and AntiY tees, branch port 2 is.
		/// </summary>
		public override double CalculatePressureDrop()
		{
			double dp = 0;
			string message;
			bool setTeeTypeState = false;
			try
			{
				setTeeTypeState = true;

				if (teeType == TeeType.None)
				{
					setTeeTypeState = setTeeType();
				}

				if (!setTeeTypeState)
				{
					throw new Exception(AHResources.Resources.UnknownTeeType2);
				}
				setTeeTypeState = MakeMassBalance();
				if (!setTeeTypeState)
				{
					throw new Exception(AHResources.Resources.MassBalFail);
				}

				int portsState = 0;
				int knownPort = 0;
				bool[] hasSet = new bool[3];

				for (int i = 0; i < 3; i++)
				{
					// hasSet records per port whether a state exists, and portsState counts the
					// ports that lack one.
					hasSet[i] = CheckPortState(i, out knownPort);
					if (!hasSet[i])
					{
						portsState++;
					}
				}


				if (portsState == 3)
				{
					message = AHResources.Resources.SetPortStateParams;
					LogMessage(MessageLogType.LogOperError, message);
					throw new Exception(message);	
				}
				else if (portsState == 0)
				{
					message = AHResources.Resources.AllPortsSet;
					LogMessage(MessageLogType.LogInfo, message);
					return 0;
				}
				//the magic bit
				if (!isYJunction)
				{
					int Port3;
					int Port2;

					getMillerPorts(out Port3, out Port2);

					//we know that there is a state unsaved
					if (hasSet[Port3])
					{
						//main-main
						if (!hasSet[Port2])
						{
							dp = CalculatePressureDifference(Port3, Port2);
						}
						//main-branch
						if (!hasSet[2])
						{
							dp = CalculatePressureDifference(Port3, 2);
						}
					}
					else
					{
						if (hasSet[Port2])
						{
							dp = CalculatePressureDifference(Port3, Port2);
						}

						if (hasSet[2])
						{
							dp = CalculatePressureDifference(Port3, 2);
						}
					}

					// A Standard tee has Port3 as its outflowing main port, so the difference is
					// negated to report the drop in flow direction.
					if (teeType == TeeType.Standard)
					{
						dp = -dp;
					}
					return dp;
				}
				else
				{
					if (hasSet[2])
					{
						if (!hasSet[0])
						{
							dp = CalculatePressureDifference(2, 0);
						}
						if (!hasSet[1])
						{
							dp = CalculatePressureDifference(2, 1);
						}
					}
					else
					{
						if (hasSet[0])
						{							
							dp = CalculatePressureDifference(2, 0);
						}
						if (hasSet[1])
						{
							dp = CalculatePressureDifference(2, 1);
						}
					}

					if (teeType == TeeType.Standard)
					{
						dp = -dp;
					}
					return dp;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(String.Format(AHResources.Resources.MethodFailed, "TeeJunction.CalculatePressureDrop"), ex);
			}

		}

		/// <summary>
		/// Validates geometry and port states, then performs the same swage, tee and swage walk as
		/// CalculatePressureDrop(int, int). The direction comes from the port states rather than
		/// from the argument order. It returns 0 for identical ports. For unresolved cases it
		/// returns the RealValue.FEMPTY starting value, and it writes the computed state into the
		/// unknown port's stream.
		/// </summary>
		protected override double CalculatePressureDifference(int PortIndex1, int PortIndex2)
		{
			double result = RealValue.FEMPTY;
			string message;
			try
			{ 
				if (PortIndex1 == PortIndex2)
				{
					return 0;
				}
				int knownPort = 0;
				int knownPort2 = 0;

				if (!CheckGeometry())
				{
					message = AHResources.Resources.IncorrectGeometryAbort;
					LogMessage(MessageLogType.LogOperError, message);
					throw new Exception(message);	
				}
				// With &&, the second check runs only when the first port has no state. If it is
				// skipped, knownPort2 keeps its starting value of 0.
				if (!CheckPortState(PortIndex1, out knownPort) && !CheckPortState(PortIndex2, out knownPort2))
				{
					message = AHResources.Resources.BothPortsNotSetAbort;
					LogMessage(MessageLogType.LogOperError, message);
					throw new Exception(message);	
				}
				if (teeType == TeeType.None)
				{
					setTeeType();
				}

				if (Ports[PortIndex1].Type == Ports[PortIndex2].Type)
				{
                    message = AHResources.Resources.UndefDPCalcs;
					LogMessage(MessageLogType.LogError, message);
					if (task == TaskType.Design)
					{
						throw new Exception(message);	
					}
					return result;
				}

				//dummy
				IPort portUnknown = null;
				IPort portKnown = null;

				double unknownArea = 0.0;
				int initPortIndex = -1, finalPortIndex = -1;

				//now we calculate the whole tee pressure drop thing
				//we go back to the main port from the branch
				//need dummy to save inlet stream of tee stuff
				//start with  unknown - known port again
				if (knownPort < 2)
				{
					portUnknown = this.Ports[PortIndex1];
					portKnown = this.Ports[PortIndex2];
					initPortIndex = PortIndex1;
					finalPortIndex = PortIndex2;
				}
				else if (knownPort2 < 2)
				{
					portUnknown = this.Ports[PortIndex2];
					portKnown = this.Ports[PortIndex1];
					initPortIndex = PortIndex2;
					finalPortIndex = PortIndex1;
				}

				if (portUnknown == null || portKnown == null) return result;

				double stepFraction = 1.0;
				if (Ports[initPortIndex].Type == PortType.Out && Ports[finalPortIndex].Type == PortType.In)
				{
					stepFraction = -1.0;
				}

				// The components are reset only after validation, so an early return leaves the
				// previous values in place.
				result = 0.0;
				DPf = 0.0;
				DPa = 0.0;
				DPz= 0.0;

				//need this bit for body diameter resolution:

				//change 'to' port directly without swage, ie do swage seperately
				IFlowStream InletStreamOriginal = portKnown.Stream;
				IFlowStream InletStream = (IFlowStream)InletStreamOriginal.Clone();
				double InletDiameter = portKnown.Diameter.Value;

				// Same known-side swage onto the body diameter as in CalculatePressureDrop(int,
				// int). The original known stream is untouched because the work is done on a
				// clone.
				if (PortNeedsSwage(finalPortIndex))
				{
					InletDiameter = getBodyDiameter();

					//do the swage first:
					var swageResult = this.SwageCalculation(InletStream, InletDiameter, InletStreamOriginal, portKnown.Diameter.Value, this.SwageCalculationMethod, this.SwageTransitionFactor, stepFraction);
					if (swageResult.IsReducerSolved)
					{
						double dp = InletStream.GetPhaseByID(0).Pressure.Value - InletStreamOriginal.GetPhaseByID(0).Pressure.Value;
						result = result + (dp * stepFraction);
						DPf += swageResult.SwageDpf;
						DPa += swageResult.SwageDpa;
						DPz += swageResult.SwageDpz;
					}
				}

				//then try to do the tee
				//dont need to do the swage as it is done above
				if (PortNeedsSwage(initPortIndex))
				{
					IFlowStream tempStream = (IFlowStream)portUnknown.Stream.Clone();
					double tempDia = getBodyDiameter();
					if (MethodType == MethodTypeForTee.PartialFlow && PartialBodyAreaOnFlow)
					{
						if (teeType == TeeType.Standard || teeType == TeeType.Y)
						{
							tempDia = getPartialBodyDiameter(initPortIndex);
						}
					}
					var teeResult = this.TeeCalculation(initPortIndex, tempStream, tempDia, finalPortIndex, InletStream, InletDiameter, stepFraction);
					if (teeResult.IsTeeSolved)
					{
						double dp = tempStream.GetPhaseByID(0).Pressure.Value - InletStream.GetPhaseByID(0).Pressure.Value;
						result = result + (dp * stepFraction);
						DPf += teeResult.TeeDpf;
						DPa += teeResult.TeeDpa;
						DPz += teeResult.TeeDpz;
						IFlowStream unknownStream = portUnknown.Stream;
						var swageResult = this.SwageCalculation(unknownStream, portUnknown.Diameter.Value, tempStream, tempDia, this.SwageCalculationMethod, this.SwageTransitionFactor, stepFraction);

						if (swageResult.IsReducerSolved)
						{
							double dp2 = unknownStream.GetPhaseByID(0).Pressure.Value - tempStream.GetPhaseByID(0).Pressure.Value;
							result = result + (dp2 * stepFraction);
							DPf += swageResult.SwageDpf;
							DPa += swageResult.SwageDpa;
							DPz += swageResult.SwageDpz;
						}
					}

				}
				else
				{
					// if no need to swage:
					var teeResult = this.TeeCalculation(initPortIndex, portUnknown.Stream, portUnknown.Diameter.Value, finalPortIndex, InletStream, InletDiameter, stepFraction);

					if (teeResult.IsTeeSolved)
					{
						double dp = portUnknown.Stream.GetPhaseByID(0).Pressure.Value - InletStream.GetPhaseByID(0).Pressure.Value;
						result = result + (dp * stepFraction);
						DPf += teeResult.TeeDpf;
						DPa += teeResult.TeeDpa;
						DPz += teeResult.TeeDpz;
					}
				}
				unknownArea = HTFSUtility.FlowArea(portUnknown.Diameter.Value);

				// The choke location is taken from the direction of the port whose state was just
				// computed.
				if (checkChoking)
				{
					this.IsChoked = PipeFlowFunctions.isExcessSpeedOfSound(this.physicalPropertyPackage, portUnknown.Stream, unknownArea);
				}
				if (this.IsChoked)
				{
					if (portUnknown.Type == PortType.Out)
					{
						this.chokedLocation = ChokedLocationEnum.Outlet;
					}
					else
					{
						this.chokedLocation = ChokedLocationEnum.Inlet;
					}
				}


			}

			catch (Exception ex)
			{
                throw new Exception(String.Format(AHResources.Resources.MethodFailed, "TeeJunction.CalculatePressureDifference"), ex);
			}
			return result;
		}


		/// <summary>
		/// Builds the correlation and solver for teeMethod and solves targetStream from
		/// sourceStream across the tee body. It returns whether the solver succeeded, together with
		/// the friction, acceleration and gravity drops. All three drops are 0 when the solver
		/// fails.
		/// </summary>
		internal (bool IsTeeSolved, double TeeDpf, double TeeDpa, double TeeDpz) TeeCalculation(int iTargetPort, IFlowStream targetStream, double targetDiam, int iSourcePort, IFlowStream sourceStream, double sourceDiam, double stepFactor)
		{
			double result = 0.0;
			bool PropCalcResult = false;

			PipeFlowPressureSolverLengthMethod pfsolver = null;
			ICorrelationManager correlation = null;
			
			switch (teeMethod)
			{
				// IdealFlow and FullFlow both use the user friction-factor correlation with 0
				// passed in. They differ only in how acceleration pressure drop is treated.
				case MethodTypeForTee.IdealFlow:
					correlation = new UserFrictionFactorCorrelation(sourceStream, 0, sourceDiam, targetDiam);
					pfsolver = new PipeFlowPressureSolverLengthMethod();
					pfsolver.IncludeAccelerationPressureDrop = AccelerationPressureMethodEnum.IncludeDP;
					break;
				case MethodTypeForTee.FullFlow:
					correlation = new UserFrictionFactorCorrelation(sourceStream, 0, sourceDiam, targetDiam);
					pfsolver = new PipeFlowPressureSolverLengthMethod();
					pfsolver.IncludeAccelerationPressureDrop = AccelerationPressureMethodEnum.UseConstPressureMethod;
					break;
				case MethodTypeForTee.Miller:
				case MethodTypeForTee.Gardel:
				case MethodTypeForTee.PartialFlow:
					// For main-side: This tee is a miller standard/anti-y tee
					if (iTargetPort == 2 || iSourcePort == 2)
					{
						if (teeMethod == MethodTypeForTee.Miller)
						{
							correlation = new MillerMainSideDPCorrelation();
							if (correlation is MillerMainSideDPCorrelation)
							{
								(correlation as MillerMainSideDPCorrelation).AreaLimited = this.MillerChartAreaLimited;
								(correlation as MillerMainSideDPCorrelation).ExtrapolationMethod = this.MillerChartExtrapolation;
							}
						}
						else if (teeMethod == MethodTypeForTee.Gardel)
						{
							correlation = new GardelMainSideDPCorrelation();
						}
						else if (teeMethod == MethodTypeForTee.PartialFlow)
						{
							correlation = new SimpleMainSideDPCorrelation();
						}
					}
						// The other case is straight-forward
					else
					{
						if (teeMethod == MethodTypeForTee.Miller)
						{
							correlation = new MillerMainMainDPCorrelation();
							if (correlation is MillerMainMainDPCorrelation)
							{
								(correlation as MillerMainMainDPCorrelation).AreaLimited = this.MillerChartAreaLimited;
								(correlation as MillerMainMainDPCorrelation).ExtrapolationMethod = this.MillerChartExtrapolation;
							}
						}
						else if (teeMethod == MethodTypeForTee.Gardel)
						{
							correlation = new GardelMainMainDPCorrelation();
						}
						else if (teeMethod == MethodTypeForTee.PartialFlow)
						{
							correlation = new SimpleMainMainDPCorrelation();
						}
					}
				  // Load Correlation		
					TeePressureDropCorrelation teeDp = correlation as TeePressureDropCorrelation;
		  			// Every tee correlation receives the whole tee, not just the two ports being
		  			// solved. It gets the main inlet (port 0 if it flows in, else port 1), the
		  			// opposite main outlet, the branch, the body and branch diameters, the side
		  			// angle seen from that inlet, and the tee type.
		  			if (teeDp != null)
		  			{
					  int mainInlet = (Ports[0].Type == PortType.In) ? 0 : 1;
					  teeDp.MainInletStream = Ports[mainInlet].Stream;
					  teeDp.MainOutletStream = Ports[1 - mainInlet].Stream;
					  teeDp.BranchStream = Ports[2].Stream;
					  teeDp.BodyDiameter = this.getBodyDiameter();
					  teeDp.BranchDiameter = Ports[2].Diameter.Value;
					  teeDp.SideAngle = this.getTeeAngle(mainInlet);
					  teeDp.TypeOfTee = teeType;
					}
					// Load Solver
					pfsolver = new PipeFlowPressureSolverLengthMethod();
					pfsolver.IncludeAccelerationPressureDrop = AccelerationPressureMethodEnum.UseConstPressureMethod;
					break;
				default:
					throw new Exception(AHResources.Resources.UnrecognizedTeeMethod);
			}
			#region TargetStream Calc
			double diamIn = 0, diamOut = 0;
			// The solver always goes from diamIn to diamOut in flow terms. A forward step treats
			// the target as the inlet, and a backward step (stepFactor -1) swaps the two
			// diameters.
			if (stepFactor == 1)
			{
				diamIn = targetDiam;
				diamOut = sourceDiam;
				double flowSpecified = targetStream.MassFlowrate.Value;
				double flowKnown = sourceStream.MassFlowrate.Value;
			}
			else
			{
				diamIn = sourceDiam;
				diamOut = targetDiam;
				double flowSpecified = sourceStream.MassFlowrate.Value;
				double flowKnown = targetStream.MassFlowrate.Value;
			}
			double fricDp = 0.0;
			double accelDp = 0.0;
			double gravDp = 0.0;
			if (pfsolver != null)
			{
				pfsolver.Correlation = correlation;
				pfsolver.HeatFlux = 0.0;
				pfsolver.PhysicalPropertyPackage = this.physicalPropertyPackage;
				pfsolver.Accuracy = this.RequiredAccuracy;
				pfsolver.SetGeometricalParameters(diamIn, diamOut, 0.0);
				pfsolver.MomentumEnergyDelegate = new CalculateMomentumEnergyDelegate(HTFSUtility.MomentumEnergy);
				pfsolver.IncludeMomentumEnergy = false;
				// Set solver
				pfsolver.GradientEstimate = GradientEstimateMethod.Iterated;
				pfsolver.RatedFlowRatio = RatedFlowRatio;
				// The solver writes the computed state into targetStream. Its per-component drops
				// are read only on success.
				PropCalcResult = pfsolver.CalculateUnknownStream(targetStream, sourceStream, 1.0, stepFactor, this.FlowDirectionFactor);
				if (PropCalcResult)
				{
					fricDp = pfsolver.FrictionPressureDrop;
					accelDp = pfsolver.AccelerationPressureDrop;
					gravDp = pfsolver.GravityPressureDrop;
				}
			}
			else
			{
				// Specify target pressure
				targetStream.GetPhaseByID(0).Pressure.Value = sourceStream.GetPhaseByID(0).Pressure.Value + result;
				// Specify target enthalpy
				double flowTarget = targetStream.MassFlowrate.Value;
				double enthalpyTarget = targetStream.GetPhaseByID(0).Enthalpy.Value * flowTarget;
				SetPortStateByEnergy(iTargetPort, enthalpyTarget);
				PropCalcResult = true;
			}
			#endregion


			return (PropCalcResult, fricDp, accelDp, gravDp);
		}

		/// <summary>
		/// Decides whether a port's diameter must be bridged by a swage before or after the tee
		/// step. Out-of-range indices and the IdealFlow and FullFlow methods never need one. For
		/// Miller and Gardel, the branch never needs one, because its own diameter is passed to the
		/// correlation as BranchDiameter.
		/// </summary>
		internal bool PortNeedsSwage(int portIndex)
		{
			bool needs = false;
			if (portIndex >= 0 && portIndex < Ports.Length)
			{
				double portDiam = Ports[portIndex].Diameter.Value;
				//two special body cases for partial flow method
				if (teeMethod == MethodTypeForTee.PartialFlow && PartialBodyAreaOnFlow)
				{
					if (teeType == TeeType.Standard || teeType == TeeType.Y)
					{
						if (portDiam != getPartialBodyDiameter(portIndex))
						{
							needs = true;
						}
						return needs;
					}
				}
				if (teeMethod == MethodTypeForTee.IdealFlow || teeMethod == MethodTypeForTee.FullFlow)
				{
					needs = false;
				}
				else
				if (portDiam != getBodyDiameter())
				{
					//if tee junction diameter is to be resolved so no need to swage
					needs = true;
					if (teeMethod == MethodTypeForTee.Miller || teeMethod == MethodTypeForTee.Gardel)
					{
						if (portIndex == 2)
						{
							needs = false;
						}
					}
				}
			}
			return needs;
		}

		/// <summary>
		/// suspended method
		/// </summary>
		public override double CalculateDimension()
		{
			// Always throws; dimension sizing is not offered for this fitting.
			throw new Exception("CalculateDimension not implemented for T-junction");
		}

		/// <summary>
		/// suspended method
		/// </summary>
		public override double CalculateDimensionFactor()
		{
			// Always throws; this fitting provides no dimension factor.
			throw new Exception("CalculateDimensionFactor not implemented for T-junction");
		}

		/// <summary>
		/// suspended method
		/// </summary>
		public override double CalculateMassFlowrate()
		{
			// Always throws; the tee only solves pressures, not flowrate.
			throw new Exception("CalculateMassFlowrate not implemented for T-junction");
		}

		/// <summary>
		/// Returns the stored body diameter. A negative stored value falls back to a port diameter
		/// chosen by tee type: port 0 for Reverse or unclassified tees, port 1 for Standard, and
		/// branch port 2 for Y and AntiY. Any other type keeps the negative value.
		/// </summary>
		protected override double getBodyDiameter()
		{
			double dia = this.mBodyDiameter;
			if (dia < 0.0)
			{
				if (teeType == TeeType.Reverse)
				{
					dia = this.Ports[0].Diameter.Value;
				} 
				else if (teeType == TeeType.Standard)
				{
					dia = this.Ports[1].Diameter.Value;
				}
				else if (teeType == TeeType.None)
				{
					dia = this.Ports[0].Diameter.Value;
				}
				else if (teeType == TeeType.Y || teeType  == TeeType.AntiY)
				{
					dia = this.Ports[2].Diameter.Value;
				}
			}
			return dia;
		}

		/// <summary>
		/// get the resize (adjusted) body diameter when overall diameter is the largest diameter
		/// </summary>
		/// <param name="portIndex"></param>
		/// <returns></returns>
		public double getPartialBodyDiameter(int portIndex)
		{
			double maxAbsMassFlow = 0;
			for (int j = 0; j <= NoOfPorts - 1; j++)
			{
				if (Math.Abs(Ports[j].Stream.MassFlowrate.Value) >= maxAbsMassFlow)
				{
					maxAbsMassFlow = Math.Abs(Ports[j].Stream.MassFlowrate.Value);
				}
			}

			if (maxAbsMassFlow == 0)
			{
				return getBodyDiameter();
			}
			return Math.Sqrt(Math.Abs(Ports[portIndex].Stream.MassFlowrate.Value) / maxAbsMassFlow) * getBodyDiameter();
		}

		public override string ToString()
		{
			// Returns the localized display name of the fitting from the resources.
			return AHResources.Resources.FittingTeeJunction;
		}

		#endregion
 
	}
}
