/*
 * Tells where choked flow occurs in a fitting, or that it does not.
 */
namespace BelneLia.Hydraulics.PipeFittingServer
{
    public enum ChokedLocationEnum
    {
        DoesNotChoked = 0,

        Inlet = 1,

        Outlet = 2,

        Throat = 3
    }
}
