/*
 * Describes one end of a pipe fitting: its diameter as an IRealValue, the flow stream attached
 * there and a PortType. Clone builds the copy's stream with that stream's own Clone.
 */
using BelneLia.Hydraulics.PropertyUtilities;

namespace BelneLia.Hydraulics.PipeFittingServer
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Port : IPort
	{
		#region Class variables
		protected IRealValue diameter;
		protected IFlowStream stream;
		protected PortType type;
		#endregion Class Variables

		#region IPort Members

		//constructor
		public Port() : base()
		{
			//initialise class variables
			diameter = new RealValue();
			// A port built this way has no stream, so Stream must be set before Clone, which calls
			// Clone on it.
			stream = null;
			this.type = PortType.Unknown;
		}

		public Port(double Diameter, IFlowStream Stream) : base()
		{
			//initialise class variables
			this.diameter = new RealValue();
			diameter.Value = Diameter;
			this.stream = Stream;
			this.type = PortType.Unknown;
		}

		public Port(double Diameter, IFlowStream Stream, PortType portType) : base()
		{
			// initialise class variables
			this.diameter = new RealValue();
			diameter.Value = Diameter;
			stream = Stream;
			type = portType;
		}

		public IRealValue Diameter
		{
			set
			{
				// The setter stores the given object itself, so a RealValue passed in stays shared
				// with the caller; the constructors each create their own.
				this.diameter = value;
			}
			get
			{
				return this.diameter;
			}
		}

		public IFlowStream Stream
		{
			set
			{
				this.stream = value;
			}
			get
			{
				return this.stream;
			}
		}

		public virtual object Clone()
		{
			Port myClone = new Port();
			// The new port keeps its own RealValue and is filled from this one through AssignFrom.
			myClone.Diameter.AssignFrom(this.diameter);
			myClone.Stream = (IFlowStream)this.stream.Clone();
			myClone.Type = this.type;
			return myClone;
		}

		public PortType Type
		{
			set { this.type = value; }
			get { return this.type; }
		}

		public override string ToString()
		{
			return AHResources.Resources.FittingPort;
		}
		#endregion
	} //end of Port
}
