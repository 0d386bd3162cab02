namespace BelneLia.Hydraulics.HTFSMethodLib
{
    /// <summary>The port numbers of a two-port fitting.</summary>
    public enum PortNumber { InletPort = 0, DownstreamPort = 1, SmallEndPort = 1 }
    /// <summary>The port numbers of a nozzle.</summary>
    public enum NozzlePortNumbers { UpstreamPort = 0, DownstreamPort = 1 }
}
