// Runs a water stream through a pump and then a gate valve, using the host stand-in for the streams and the
// property package.
using System;
using BelneLia.Hydraulics.PipeFittingServer;
using ThermoStandIn;

class Program
{
    static void Main()
    {
        var package = new PropertyPackage();
        var inlet = new Stream(new[] { Component.Water }, new[] { 1.0 }, 10.0, 2.0e5, 300.0);
        var pumped = new Stream(new[] { Component.Water }, new[] { 1.0 });
        var outlet = new Stream(new[] { Component.Water }, new[] { 1.0 });

        var pump = new Pump(0.1, inlet, pumped) { PhysicalPropertyPackage = package, MethodPackage = MethodType.DirectDeltaPMethod, DeltaP = 5.0e5 };
        pump.CalculatePressureDrop();
        Print("Pump outlet", pumped);

        var valve = new GateValve(0.05, 0.05, 0.0, 0.5, pumped, outlet) { PhysicalPropertyPackage = package, MethodPackage = MethodType.HTFSMethod };
        valve.CalculatePressureDrop();
        Print("Half-open gate valve outlet", outlet);
    }

    static void Print(string name, Stream stream)
    {
        var state = stream.GetPhaseByID(0);
        Console.WriteLine($"{name}: P = {state.Pressure.Value / 1e5:F3} bar, T = {state.Temperature.Value:F3} K");
    }
}
