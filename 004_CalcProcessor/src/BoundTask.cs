/*
 * Solves a boundary problem by combining Cauchy (initial-value) solutions. PrepareCauchy allocates
 * n+1 grids, gives problem 0 zero initial values and problem i a 1 in component i, and integrates
 * each one through CalcCauchyTask. CalcCauchyTask fills the time row and steps the columns, using
 * Runge–Kutta first and then five-weight Adams. CalcBoundariesTaskCoefficientsFromCauchyTasks
 * solves for combination coefficients from each grid's first and last columns. GetBoundTaskSolve
 * then merges the grids with those coefficients. Every grid keeps time in row 0 and the unknowns
 * in rows 1 and up, with one column per grid point.
 */
using RightPart = Nemerle.Builtins.Function<int, int, int, double, double[], double[]>;
using StepFunction = Nemerle.Builtins.Function<double[,], int, int, int, Nemerle.Builtins.Function<int, int, int, double, double[], double[]>, Nemerle.Core.list<double[]>, Nemerle.Core.list<double[]>>;

namespace CalcProcessor
{
  using System;
  using Nemerle.Builtins;
  using Nemerle.Core;

  public static class BoundTask
  {
        /// <summary>
        /// Works in place: column 0 of StartData holds the initial values and receives every
        /// computed column, and T0..T1 is split into n equal steps, where n is the column count
        /// minus one.
        /// </summary>
        public static void CalcCauchyTask(double[,] StartData, double T0, double T1, RightPart f)
        {
            StepFunction RightPartNextPoints = new AdamsNextPoints();

            // The history of right-part values starts empty, and each step returns the list that
            // must go into the next step.
            list<double[]> flist = list<double[]>.Nil._N_constant_object;
            int n = StartData.GetLength(1) - 1;
            double[,] CalculatedPoints = StartData;
            int i = 0;
            double h = T1 - T0;
            while (i < n)
            {
                // For T0=0, T1=1 and n=4 this gives 0, 0.25, 0.5, 0.75; h*i is a double, so
                // dividing by the int n does not truncate.
                CalculatedPoints[0, i] = T0 + h * i / n;
                i++;
            }
            // The last node is set to T1 directly, so accumulated rounding cannot leave it short.
            CalculatedPoints[0, n] = T1;

            int CalcI = 1;

            // Column 0 is the start state, so stepping runs over columns 1 to n; with I0 = 0 and
            // order 5, columns 1–4 use Runge–Kutta and later columns use Adams.
            while (CalcI < n + 1)
            {
                flist = IntegrationSchems.NextIntegrationPoint(flist, CalculatedPoints, CalcI, 0, n, f, RightPartNextPoints, RungeKuttaNextPoints.Instance, 5);
                CalcI++;
            }

        }

        /// <summary>
        /// Builds n+1 problems of n+1 rows (time plus n unknowns) by L grid points, solves each
        /// one, and returns them in order, with index 0 being the zero-start problem.
        /// </summary>
        public static double[][,] PrepareCauchy(double T0, double T1, int n, int L, Function<bool, int, int, int, double, double[], double[]> f)
        {
            double[][,] a = new double[n + 1][,];

            for(int i = 0; i < n + 1; i++)
            {
                a[i] = new double[n + 1, L];
            }

            for(int i = 0; i < n + 1; i++)
            {
                // This writes column 0 of every problem. The arrays start zeroed, so these writes
                // change nothing.
                for(int j = 0; j < n + 1; j++)
                    a[j][i, 0] = 0;
            }

            for(int i = 1; i < n + 1; i++)
            {
                // Problem i starts as a unit vector in component i; for n=2, problem 1 starts at
                // (1,0) and problem 2 at (0,1). Row 0, column 0 is later overwritten with T0.
                a[i][i, 0] = 1;
            }

            for(int i = 0; i < n + 1; i++)
            {
                // The flag given to f is false only for problem 0.
                CalcCauchyTask(a[i], T0, T1, new CauchyRightPart(f, i > 0));
            }
            return a;
        }

        /// <summary>
        /// Finds c so that y = X[0] + Σ c_k·X[k+1] satisfies C·y(T0) + D·y(T1) = f. Column k of the
        /// system is C·x0 + D·xT of problem k+1, and the right side is f minus the same expression
        /// for problem 0.
        /// </summary>
        public static double[] CalcBoundariesTaskCoefficientsFromCauchyTasks(double[,] C, double[,] D, double[] f, double[][,] X)
        {
            int n = X.Length;
            int LastElement = X[0].GetLength(1) - 1;
            // L counts the time row plus the unknowns, so there are L−1 equations; the check
            // requires one problem per unknown plus problem 0.
            int L = X[0].GetLength(0);

            if(n != L) throw new ArgumentException("Количество задач Коши должно быть на одну больше, чем количество дифференциальных уравнений", "X");

            // x0 and xT hold each problem's state at the first and last grid point, without the
            // time row.
            double[,] x0 = new double[n, L - 1];
            double[,] xT = new double[n, L - 1];

            for(int i = 0; i < n; i++)
            {
                SetX0i(x0, X, L, i);
            }

            for(int i = 0; i < n; i++)
            {
                SetXTi(xT, X, L, LastElement, i);
            }

            double[,] SLAE = new double[L - 1, L];

            // The coefficient part is cleared because the helpers below add into it with +=.
            for(int i = 0; i < L - 1; i++)
            {
                for(int j = 0; j < L - 1; j++)
                {
                    SLAE[i, j] = 0;
                }
            }

            for(int i = 0; i < L - 1; i++)
            {
                MulAndSet_C_Xi0(SLAE, C, x0, L, i);
                MulAndSet_D_XiT(SLAE, D, xT, L, i);
            }

            for(int i = 0; i < L - 1; i++)
            {
                SLAE[i, L - 1] = f[i];
            }

            for(int i = 0; i < L - 1; i++)
            {
                for(int j = 0; j < L - 1; j++)
                {
                    SLAE[i, L - 1] -= C[i, j] * x0[0, j] + D[i, j] * xT[0, j];
                }
            }

            // The augmented matrix has L−1 rows and L columns; Gauss's result is returned as the
            // coefficient vector.
            return MGauss.Gauss(SLAE);
        }

        /// <summary>
        /// The time row is copied from problem 0. Each unknown row is problem 0's row plus C[k]
        /// times problem k+1's row, so C = {2}, a value of 1 in problem 0 and a value of 3 in
        /// problem 1 give 7.
        /// </summary>
        public static double[,] GetBoundTaskSolve(double[] C, double[][,] X)
        {
            int n = X[0].GetLength(1);
            int m = X[0].GetLength(0) - 1;
            int L = C.Length;

            if(m != L) throw new ArgumentException("Количество решённых задач Коши должно быть на одну больше найденный коэффициентов для линейной комбинации решений", "C, X");

            double[,] BoundSolution = new double[m + 1, n];

            for(int j = 0; j < n; j++)
            {
                // All the problems share one time grid, so problem 0's row 0 serves for all of
                // them.
                BoundSolution[0, j] = X[0][0, j];
            }

            for(int i = 1; i < m + 1; i++)
            {
                for(int j = 0; j < n; j++)
                {
                    BoundSolution[i, j] = X[0][i, j];
                }

                for(int k = 0; k < L; k++)
                {
                    double _const = C[k];

                    for(int j = 0; j < n; j++)
                    {
                        BoundSolution[i, j] += X[k + 1][i, j] * _const;
                    }
                }
            }

            return BoundSolution;
        }

        /// <summary>
        /// Copies column 0, rows 1 to L−1, of problem i into row i of x0, shifting the index down
        /// by one.
        /// </summary>
        private static void SetX0i(double[,] x0, double[][,] X, int L, int i)
        {
            for(int j = 1; j < L; j++)
            {
                x0[i, j - 1] = SelectLeftXElement(X, i, j);
            }
        }

        private static double SelectLeftXElement(double[][,] X, int i, int j)
        {
            return X[i][j, 0];
        }

        /// <summary>
        /// The counterpart of SetX0i, reading the last column instead of column 0.
        /// </summary>
        private static void SetXTi(double[,] xT, double[][,] X, int L, int LastElement, int i)
        {
            for(int j = 1; j < L; j++)
            {
                xT[i, j - 1] = SelectRightXElement(X, i, j, LastElement);
            }
        }

        private static double SelectRightXElement(double[][,] X, int i, int j, int LastElement)
        {
            return X[i][j, LastElement];
        }

        /// <summary>
        /// Adds C times the start state of problem i+1 into column i; the +1 skips problem 0, which
        /// is used on the right side instead.
        /// </summary>
        private static void MulAndSet_C_Xi0(double[,] SLAE, double[,] C, double[,] x0, int L, int i)
        {
            for(int rows = 0; rows < L - 1; rows++)
            {
                for(int cols = 0; cols < L - 1; cols++)
                {
                    SLAE[rows, i] += C[rows, cols] * x0[i + 1, cols];
                }
            }
        }

        /// <summary>
        /// Adds D times the end state of problem i+1 into the same column.
        /// </summary>
        private static void MulAndSet_D_XiT(double[,] SLAE, double[,] D, double[,] xT, int L, int i)
        {
            for(int rows = 0; rows < L - 1; rows++)
            {
                for(int cols = 0; cols < L - 1; cols++)
                {
                    SLAE[rows, i] += D[rows, cols] * xT[i + 1, cols];
                }
            }
        }

        /// <summary>
        /// Wraps the five-weight Adams table (scale 1/720) as a StepFunction.
        /// </summary>
        private sealed class AdamsNextPoints : StepFunction
        {
            public override list<double[]> apply(double[,] CalculatedPoints, int CalcI, int I0, int I1, RightPart f, list<double[]> fList)
            {
                return IntegrationSchems.Adamsn(IntegrationSchems.Adams5k, IntegrationSchems.Adams5c, CalculatedPoints, CalcI, I0, I1, f, fList);
            }
        }

        private sealed class RungeKuttaNextPoints : StepFunction
        {
            /// <summary>
            /// The private constructor makes Instance the only object of this class.
            /// </summary>
            public static readonly RungeKuttaNextPoints Instance = new RungeKuttaNextPoints();

            private RungeKuttaNextPoints()
            {
            }

            public override list<double[]> apply(double[,] CalculatedPoints, int CalcI, int I0, int I1, RightPart f, list<double[]> fList)
            {
                return IntegrationSchems.RK4(CalculatedPoints, CalcI, I0, I1, f, fList);
            }
        }

        /// <summary>
        /// Fixes the bool of a six-argument right part so that it fits RightPart, and passes the
        /// other arguments through unchanged.
        /// </summary>
        private sealed class CauchyRightPart : RightPart
        {
            private readonly Function<bool, int, int, int, double, double[], double[]> f;
            private readonly bool notFirst;

            public CauchyRightPart(Function<bool, int, int, int, double, double[], double[]> f, bool notFirst)
            {
                this.f = f;
                this.notFirst = notFirst;
            }

            public override double[] apply(int CalcI, int I0, int I1, double x, double[] Y)
            {
                return f.apply(notFirst, CalcI, I0, I1, x, Y);
            }
        }
   }
}
