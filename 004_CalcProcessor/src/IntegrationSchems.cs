/*
 * Holds the step tables and stepping routines that integrate a system stored column by column in a
 * grid whose row 0 is time. Each step fills column CalcI from column CalcI−1 and returns a list of
 * earlier right-part values. The caller must feed that list into the next step.
 * NextIntegrationPoint picks a Runge–Kutta step for the first columns after I0 and an Adams
 * multistep step once enough points are known.
 */
using RightPart = Nemerle.Builtins.Function<int, int, int, double, double[], double[]>;
using StepFunction = Nemerle.Builtins.Function<double[,], int, int, int, Nemerle.Builtins.Function<int, int, int, double, double[], double[]>, Nemerle.Core.list<double[]>, Nemerle.Core.list<double[]>>;

namespace CalcProcessor
{
  using Nemerle.Builtins;
  using Nemerle.Core;

  public static partial class IntegrationSchems
  {
        /// <summary>
        /// These weights pair with the scale Adams4c: 55 − 59 + 37 − 9 = 24 and 24 × 1/24 = 1, so a
        /// constant right part reduces to a plain dx·f step.
        /// </summary>
        public static readonly list<double> Adams4k =
            new list<double>.Cons(55,
            new list<double>.Cons(-59,
            new list<double>.Cons(37,
            new list<double>.Cons(-9, list<double>.Nil._N_constant_object))));
        public static readonly double Adams4c = 1/24.0;

        /// <summary>
        /// The same rule holds for five weights: 1901 − 2774 + 2616 − 1274 + 251 = 720, which
        /// matches the scale 1/720.
        /// </summary>
        public static readonly list<double> Adams5k =
            new list<double>.Cons(1901,
            new list<double>.Cons(-2774,
            new list<double>.Cons(2616,
            new list<double>.Cons(-1274,
            new list<double>.Cons(251, list<double>.Nil._N_constant_object)))));
        public static readonly double Adams5c = 1/720.0;

        /// <summary>
        /// The three weights sum to 12, which matches the scale 1/12.
        /// </summary>
        public static readonly list<double> Adams3k =
            new list<double>.Cons(23,
            new list<double>.Cons(-16,
            new list<double>.Cons(5, list<double>.Nil._N_constant_object)));
        public static readonly double Adams3c = 1/12.0;

        /// <summary>
        /// The first inner list is the scale 1/6 followed by the stage weights 1, 2, 2, 1, whose
        /// sum of 6 times the scale gives 1; the remaining inner lists hold the per-stage values
        /// that RK reads.
        /// </summary>
        public static readonly list<list<double>> RungeKutta4 =
            new list<list<double>>.Cons(
                new list<double>.Cons(1/6.0, new list<double>.Cons(1, new list<double>.Cons(2, new list<double>.Cons(2, new list<double>.Cons(1, list<double>.Nil._N_constant_object))))),
            new list<list<double>>.Cons(
                new list<double>.Cons(0, list<double>.Nil._N_constant_object),
            new list<list<double>>.Cons(
                new list<double>.Cons(0.5, new list<double>.Cons(0.5, list<double>.Nil._N_constant_object)),
            new list<list<double>>.Cons(
                new list<double>.Cons(0.5, new list<double>.Cons(0.5, list<double>.Nil._N_constant_object)),
            new list<list<double>>.Cons(
                new list<double>.Cons(1, new list<double>.Cons(1, list<double>.Nil._N_constant_object)),
                list<list<double>>.Nil._N_constant_object)))));

        /// <summary>
        /// This table has the same layout as RungeKutta4, and its weights 1, 4, 0, 1 also sum to 6.
        /// </summary>
        public static readonly list<list<double>> RungeKutta4_2 =
            new list<list<double>>.Cons(
                new list<double>.Cons(1/6.0, new list<double>.Cons(1, new list<double>.Cons(4, new list<double>.Cons(0, new list<double>.Cons(1, list<double>.Nil._N_constant_object))))),
            new list<list<double>>.Cons(
                new list<double>.Cons(0, list<double>.Nil._N_constant_object),
            new list<list<double>>.Cons(
                new list<double>.Cons(1/4.0, new list<double>.Cons(1/4.0, list<double>.Nil._N_constant_object)),
            new list<list<double>>.Cons(
                new list<double>.Cons(0.5, new list<double>.Cons(0.5, list<double>.Nil._N_constant_object)),
            new list<list<double>>.Cons(
                new list<double>.Cons(1, new list<double>.Cons(2, new list<double>.Cons(-2, new list<double>.Cons(1, list<double>.Nil._N_constant_object)))),
                list<list<double>>.Nil._N_constant_object)))));

        /// <summary>
        /// Each unknown row of column CalcI becomes its value in column CalcI−1 plus
        /// dx·k·HF.Field0, where dx is the real spacing between the two columns. f, the right part
        /// at the previous point, is put at the head of the history before both go to GetDx.
        /// GetDx's second field is returned as the new history.
        /// </summary>
        public static list<double[]> Adams(list<double> K, double k, double[,] CalculatedPoints, int CalcI, double[] f, list<double[]> F)
        {
            double Curr_dx = CalculatedPoints[0, CalcI] - CalculatedPoints[0, CalcI - 1];
            var HF = GetDx(K, new list<double[]>.Cons(f, F));

            // Starting at row 1 leaves the time row untouched.
            for(int i = 1; i < CalculatedPoints.GetLength(0); i++)
            {
                CalculatedPoints[i, CalcI] = HF.Field0[i - 1] * Curr_dx * k + CalculatedPoints[i, CalcI - 1];
            }

            return HF.Field1;
        }

        /// <summary>
        /// Evaluates the right part at column CalcI−1 (its time and its unknown rows), then steps
        /// with the four-weight table; it is Adamsn with the table fixed.
        /// </summary>
        public static list<double[]> Adams4(double[,] CalculatedPoints, int CalcI, int I0, int I1, RightPart f, list<double[]> F)
        {
            int n = CalculatedPoints.GetLength(0);
            double[] Yk = new double[n - 1];

            for(int i = 0; i < n - 1; i++)
            {
                Yk[i] = CalculatedPoints[i + 1, CalcI - 1];
            }

            return Adams(Adams4k, Adams4c, CalculatedPoints, CalcI, f.apply(CalcI, I0, I1, CalculatedPoints[0, CalcI - 1], Yk), F);
        }

        public static list<double[]> RK4(double[,] CalculatedPoints, int CalcI, int I0, int I1, RightPart f, list<double[]> F)
        {
            return RK(RungeKutta4, CalculatedPoints, CalcI, I0, I1, f, F);
        }

        /// <summary>
        /// The general form of Adams4, where the caller supplies the weights Aks and the scale Ak.
        /// </summary>
        public static list<double[]> Adamsn(list<double> Aks, double Ak, double[,] CalculatedPoints, int CalcI, int I0, int I1, RightPart f, list<double[]> F)
        {
            int n = CalculatedPoints.GetLength(0);
            double[] Yk = new double[n - 1];

            for(int i = 0; i < n - 1; i++)
            {
                Yk[i] = CalculatedPoints[i + 1, CalcI - 1];
            }

            return Adams(Aks, Ak, CalculatedPoints, CalcI, f.apply(CalcI, I0, I1, CalculatedPoints[0, CalcI - 1], Yk), F);
        }

        /// <summary>
        /// Works like RK4 but accepts any table with the RungeKutta4 layout.
        /// </summary>
        public static list<double[]> RKn(list<list<double>> RKk, double[,] CalculatedPoints, int CalcI, int I0, int I1, RightPart f, list<double[]> F)
        {
            return RK(RKk, CalculatedPoints, CalcI, I0, I1, f, F);
        }

        /// <summary>
        /// The step is chosen by the distance from I0. With I0 = 0 and Order = 5, columns 1–4 use
        /// RK_ and column 5 onward uses Adams_, which then has points 0–4 behind it. Returns the
        /// history produced by whichever step ran.
        /// </summary>
        public static list<double[]> NextIntegrationPoint(list<double[]> fList,
                                double[,] CalculatedPoints,
                                int CalcI,
                                int I0,
                                int I1,
                                RightPart f,
                                StepFunction Adams_,
                                StepFunction RK_,
                                int Order
                               )
        {
            if(CalcI - I0 >= Order)    fList = Adams_.apply(CalculatedPoints, CalcI, I0, I1, f, fList);
            else fList = RK_.apply(CalculatedPoints, CalcI, I0, I1, f, fList);

            return fList;
        }
   }
}
