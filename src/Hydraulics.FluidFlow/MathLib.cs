using System;

namespace BelneLia.Hydraulics.FluidFlow
{
    /// <summary>
    /// Numerical methods.
    /// </summary>
    public static class MathLib
    {
        /// <summary>
        /// Reverse-communication bracketing root finder (regula falsi with a bisection every third step).
        /// Status 0 starts it on the ends x and xHigh; it answers 1 with xNext for the caller to evaluate, and the caller
        /// calls again with f(xNext) in fNext. It answers 2 when converged (the root in xNext, the bracket narrower than
        /// the tolerance), 3 when x and xHigh do not bracket a root (fx and fxHigh hold their values) and 4 after more
        /// than maxIterations steps. method is the finder's own state, 0 on a start.
        /// </summary>
        public static void FindRoot(ref int status, ref double x, ref double fx, ref double xHigh, ref double fxHigh,
            double tolerance, ref double xNext, double fNext, ref int method, int maxIterations)
        {
            if (status == 0)
            {
                method = 1;
                status = 1;
                xNext = x;
                return;
            }
            switch (method)
            {
                case 1:
                    fx = fNext;
                    method = 2;
                    xNext = xHigh;
                    return;
                case 2:
                    fxHigh = fNext;
                    if (fx * fxHigh > 0)
                    {
                        status = 3;
                        return;
                    }
                    method = 3;
                    break;
                default:
                    if (Math.Sign(fNext) == Math.Sign(fx)) { x = xNext; fx = fNext; }
                    else { xHigh = xNext; fxHigh = fNext; }
                    method++;
                    break;
            }
            if (fx == 0 || fxHigh == 0 || Math.Abs(xHigh - x) <= tolerance)
            {
                status = 2;
                xNext = Math.Abs(fx) <= Math.Abs(fxHigh) ? x : xHigh;
                return;
            }
            if (method - 3 > maxIterations)
            {
                status = 4;
                return;
            }
            double s = x - fx * (xHigh - x) / (fxHigh - fx);
            bool bisect = method % 3 == 0 || double.IsNaN(s) || s <= Math.Min(x, xHigh) || s >= Math.Max(x, xHigh);
            xNext = bisect ? 0.5 * (x + xHigh) : s;
            status = 1;
        }
    }
}
