using RightPart = Nemerle.Builtins.Function<int, int, int, double, double[], double[]>;

namespace CalcProcessor
{
  using Nemerle.Builtins;
  using Nemerle.Core;

  public static partial class IntegrationSchems
  {
        /// <summary>
        /// Field0 is the sum of K_j * F_j over the two lists walked together from their heads, as
        /// far as the shorter one goes (null when either is empty). Field1 is F itself, the history
        /// that the caller hands on to its next step.
        /// </summary>
        public static Tuple<double[], list<double[]>> GetDx(list<double> K, list<double[]> F)
        {
            double[] dx = null;
            var k = K as list<double>.Cons;
            var fk = F as list<double[]>.Cons;
            while (k != null && fk != null)
            {
                if (dx == null) dx = new double[fk.head.Length];
                for (int i = 0; i < dx.Length; i++)
                    dx[i] += k.head * fk.head[i];
                k = k.tail as list<double>.Cons;
                fk = fk.tail as list<double[]>.Cons;
            }
            return new Tuple<double[], list<double[]>>(dx, F);
        }

        /// <summary>
        /// One explicit Runge–Kutta step from column CalcI - 1 to column CalcI. The first row of the
        /// table is the factor and the stage weights, each later row a stage's time fraction and its
        /// coefficients; coefficients and weights apply to the earlier stages newest first. The
        /// first stage, f at the previous node, is put at the head of the returned history.
        /// </summary>
        public static list<double[]> RK(list<list<double>> table, double[,] CalculatedPoints, int CalcI, int I0, int I1, RightPart f, list<double[]> F)
        {
            int n = CalculatedPoints.GetLength(0) - 1;
            double t = CalculatedPoints[0, CalcI - 1];
            double h = CalculatedPoints[0, CalcI] - t;
            double[] Yk = new double[n];
            for (int i = 0; i < n; i++)
                Yk[i] = CalculatedPoints[i + 1, CalcI - 1];

            var rows = (list<list<double>>.Cons)table;
            var weights = (list<double>.Cons)rows.head;
            list<double[]> stages = list<double[]>.Nil._N_constant_object;
            double[] first = null;
            for (var row = rows.tail as list<list<double>>.Cons; row != null; row = row.tail as list<list<double>>.Cons)
            {
                var stage = (list<double>.Cons)row.head;
                double[] dx = GetDx(stage.tail, stages).Field0;
                double[] Ys = new double[n];
                for (int i = 0; i < n; i++)
                    Ys[i] = Yk[i] + (dx == null ? 0 : h * dx[i]);
                double[] k = f.apply(CalcI, I0, I1, t + stage.head * h, Ys);
                if (first == null) first = k;
                stages = new list<double[]>.Cons(k, stages);
            }

            double[] sum = GetDx(weights.tail, stages).Field0;
            for (int i = 0; i < n; i++)
                CalculatedPoints[i + 1, CalcI] = Yk[i] + h * weights.head * sum[i];

            return new list<double[]>.Cons(first, F);
        }
   }
}
