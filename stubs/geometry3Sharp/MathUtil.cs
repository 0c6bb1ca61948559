// Stand-in for geometry3Sharp's g3.MathUtil (not served): the clamp the Euler-angle helpers call.
namespace g3
{
    public static class MathUtil
    {
        public static double Clamp(double f, double low, double high)
        {
            if (f < low)
            {
                return low;
            }

            return f > high ? high : f;
        }
    }
}
