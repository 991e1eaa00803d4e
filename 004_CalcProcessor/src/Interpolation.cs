/*
 * Evaluates, at time t, the Lagrange polynomial through grid columns I0 to I1, using row 0 as the
 * nodes and row VarNum as the values. GetPolinomValue forms each node's basis product, and an
 * empty range gives 0.
 */
namespace CalcProcessor
{
  internal static class Interpolation
  {
        private static double GetPolinomValue(double t, double[,] points, int num, int I0, int I1)
        {
            double value = 1.0;

            for(int i = I0; i <= I1; i++)
            {
                if (i != num)
                    value *= (t - points[0, i]) / (points[0, num] - points[0, i]);
            }
            return value;
        }

        public static double GetInterpolation(double t, int VarNum, double[,] points, int I0, int I1)
        {
            double value = 0.0;

            for(int i = I0; i <= I1; i++)
            {
                value += GetPolinomValue(t, points, i, I0, I1) * points[VarNum, i];
            }
            return value;
        }
   }
}
