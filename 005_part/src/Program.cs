/*
 * Console checks for numerical routines from the CalcProcessor library, run in a fixed order by
 * Main: determinants from upper-triangular reduction, Gaussian solutions of linear systems, step
 * integration of y' = k·y, and a two-point boundary problem assembled from Cauchy solutions. Each
 * test compares library results with reference values or closed-form solutions and prints a
 * "success" or "FAILED" line. On failure it also prints the data involved. The determinant and
 * Gauss tolerances shrink or grow with a per-case factor M through GetToleranceK. The integration
 * test judges accuracy by how fast the error falls as the grid is refined.
 */
using System;
using Nemerle.Core;
using CalcProcessor;
using Derivative = Nemerle.Builtins.Function<int, int, int, double, double[], double[]>;
using IntegrationStep = Nemerle.Builtins.Function<double[,], int, int, int, Nemerle.Builtins.Function<int, int, int, double, double[], double[]>, Nemerle.Core.list<double[]>, Nemerle.Core.list<double[]>>;
using BoundDerivative = Nemerle.Builtins.Function<bool, int, int, int, double, double[], double[]>;

static internal class Program
{
    /// <summary>
    /// Formats with seven significant digits and pads on the right with spaces to at least 11
    /// characters, so printed columns line up. A longer string is returned as is, never cut.
    /// Example: 1.5 gives "1.5" followed by eight spaces.
    /// </summary>
    static string ToStr(double s)
    {
        string S = s.ToString("G7");
        for(;;)
        {
            if (S.Length >= 11)
                break;
            S += " ";
        }
        return S;
    }
    /// <summary>
    /// Same padding scheme with width L and L - 2 significant digits. Example: L = 5 uses format
    /// "G3", so 2.71828 becomes "2.72" plus one space.
    /// </summary>
    static string ToStr(double s,int L)
    {
        string S = s.ToString("G" + (L - 2));
        for (; ; )
        {
            if (S.Length >= L)
                break;
            S += " ";
        }
        return S;
    }
    /// <summary>
    /// Prints row ind[i] in position i, so a permuted triangular matrix shows in its logical order.
    /// ind needs at least as many entries as M has rows, each a valid row index.
    /// </summary>
    static void printMatrix(double[,] M, int[] ind)
    {
        for (int i = 0; i < M.GetLength(0); i++)
        {
            for (int j = 0; j < M.GetLength(1); j++)
            {
                Console.Write(ToStr(M[ind[i], j]));
            }
            Console.WriteLine("");
        }
        Console.WriteLine("");
    }
    /// <summary>
    /// Prints a vector on one line with the same column width as the matrices.
    /// </summary>
    static void printMatrix(double[] M)
    {
        for (int i = 0; i < M.GetLength(0); i++)
        {
            Console.Write(ToStr(M[i]));
        }
        Console.WriteLine("");
    }
    /// <summary>
    /// Callers multiply an error by this factor and pass when the product is below 1, i.e. when the
    /// error is below |L·det·M·4e-15|. Example: L = 25, det = -27.84, M = 1 allows about 2.784e-12.
    /// A zero factor makes the result infinite, which AT then reports as a failure.
    /// </summary>
    static double GetToleranceK(double L,double det,double M)
    {
        return Math.Abs(1 / (L * det * M * 4e-15));
    }
    /// <summary>
    /// Each case gives a matrix, its expected determinant and a tolerance factor; AT does the
    /// comparisons.
    /// </summary>
    static void TestUpTriangle()
    {
        //https://www.matburo.ru/ex_ml.php?p1=mlmatrix
        {
            double[,] A1 = {
                          { 1.0, 0, 0, 1, 1 },
                          { 1.0, 2.0, 1.0, 0, 0 },
                          { 1.0, 3.5600000000000001, 2, 8, 0 },
                          { 0, 1.0 , 2, 5, 1 },
                          { 1, 1.0 , 1, 0, 2 },
            };
            AT(A1, -27.84, 1);
        }
        {
            double[,] A1 = {
                          { 0.0196, 0.5028, 0.1897,0.5417  },
                          { 0.6813, 0.7095, 0.1934, 0.1509 },
                          { 0.3795, 0.4289, 0.6822,0.6979 },
                          { 0.8318, 0.3046, 0.3028, 0.3784 },
            };
            AT(A1, -0.0980782552745632, 1);
        }
        {
            // A 6 by 7 array with a loose factor of 60000, since entries up to about 350 make the
            // reduction lose precision.
            double[,] A1 = {
                          { -0.4725, -1.6974, -0.9132, -2.1866, 1.0174, 0.6404, -1.3331 },
                          { -8.8802, -7.3673, -8.0997, -9.1955, -7.0897, -4.1336, -10.7442 },
                          { -30.2767, -20.2876, -24.1971, -23.2948, -27.7281, -15.8326, -34.5485 },
                          { -78.7787, -46.8845, -56.8997, -50.2797, -74.9623, -42.9527, -87.2399 },
                          { -169.5405, -94.0641, -112.7368, -94.4077, -162.7967, -91.7873, -185.3173 },
                          { -325.6684, -171.9912, -203.1979, -162.1218, -312.5974, -175.0636, -351.6403 },
            };
            AT(A1, -13.928567443382603, 60000);
        }
        {
            // Same entries as the previous case with columns 2–3 and 4–5 swapped and rows 2–4
            // cycled. Two transpositions plus a 3-cycle are an even permutation, so the expected
            // determinant stays the same.
            double[,] A1 = {
                          { -0.4725, -0.9132, -1.6974, 1.0174, -2.1866, 0.6404, -1.3331 },
                          { -78.7787, -56.8997, -46.8845, -74.9623, -50.2797, -42.9527, -87.2399 },
                          { -8.8802, -8.0997, -7.3673, -7.0897, -9.1955, -4.1336, -10.7442 },
                          { -30.2767, -24.1971, -20.2876, -27.7281, -23.2948, -15.8326, -34.5485 },
                          { -169.5405, -112.7368, -94.0641, -162.7967, -94.4077, -91.7873, -185.3173 },
                          { -325.6684, -203.1979, -171.9912, -312.5974, -162.1218, -175.0636, -351.6403 }
            };
            AT(A1, -13.928567443382603, 60000);
        }
    }
    /// <summary>
    /// Each case is an array with one more column than rows, the reference solution with one entry
    /// per row, and a tolerance factor for Check.
    /// </summary>
    static void TestMGauss()
    {
        {
            double[,] A = {
                          { -0.4725, -1.6974, -0.9132, -2.1866, 1.0174, 0.6404, -1.3331 },
                          { -8.8802, -7.3673, -8.0997, -9.1955, -7.0897, -4.1336, -87.2399 },
                          { -30.2767, -20.2876, -24.1971, -23.2948, -27.7281, -15.8326, 10.7442 },
                          { -78.7787, -46.8845, -56.8997, -50.2797, -74.9623, -42.9527, -34.5485 },
                          { -169.5405, -94.0641, -112.7368, -94.4077, -162.7967, -91.7873, 185.3173 },
                          { -325.6684, -171.9912, -203.1979, -162.1218, -312.5974, -175.0636, -351.6403 }
            };
            double[] x = {
                5673.030697308352,
                -8107.655269989389,
                2044.469927758925,
                2318.592229402878,
                -3211.141408955051,
                -1372.4253193147124
            };
            Check(A,x,60000);
        }
        {
            // A 10 by 11 case with factor 654, looser than 1 because the system is ill-conditioned
            // enough to lose a few digits.
            double[,] A = {
              {55.5226142233644,16.1634316259159,29.9039268124309,21.8438378994912,27.1707959075241,21.7059843783832,0.45858426515398,-5.09353457747665,1.01338685219487,8.50522990865693,9.98268555606418},
              {22.3728613244172,5.74974714071568,12.795490281799,8.97559652543899,10.9961444801603,7.93276249155449,0.9525147594146,-2.841631201871,-2.64660789018922,4.59337649929684,2.59905596659943},
              {48.4980592677558,12.5905993366271,26.3604133016359,18.1675915234372,23.9087924145172,18.1718956167408,0.963961133909091,-6.92903102076719,-1.86099742038674,9.54565567852061,6.54072700799215},
              {21.3710902107904,5.18788585148619,12.145212882113,8.58701103528371,11.0887882919675,8.14875742445625,1.79658389514023,-4.32009725257627,-1.86054135798144,5.43716229232584,1.58741277670768},
              {55.5774024920232,16.4757686370415,29.6629227344629,22.5033543441892,28.450547321224,21.5686559801175,0.40458258895879,-6.14650226349689,-1.2140426137228,10.3120685369612,9.5153522173806},
              {26.7913673997586,9.814891216955,14.3014906437524,12.0872216707331,13.7879022122892,9.92969300236599,-0.994555545580989,0.479242204308713,1.24588637950794,3.42352227021291,6.6757310528704},
              {30.7436474009838,6.65505559731266,16.7956999732368,10.5246089385671,15.2679012564184,11.6495198440969,0.269514638151605,-5.12617423870043,-2.11294002955499,5.5862957073214,3.67173027785576},
              {8.90847888029995,4.4740086977877,3.82438475385518,3.53642425203272,5.09526283854751,5.77511630202562,1.00014784233229,1.28734649709077,2.65509468204828,-0.355456291968317,3.72154280620145},
              {3.05591213094238,-0.809869938339327,1.70884121108714,1.9482072311663,-0.819566624979048,-1.24875503564777,0.168919194948429,-2.99638406103167,-2.47930539794195,1.34893278058404,-1.69681758972614},
              {9.99493648538143,0.0757403114943377,5.54129210868327,3.87121558131899,2.73334156381008,2.08947185412945,0.518474962207921,-3.40993910253017,-2.12536172211782,2.5155141552118,-0.813136737041637}
            };
            double[] x = { 0.014543149440893794, 0.4370905121139423, -0.09919168083389286, 0.052014228904095565, -0.1922373725133299, 0.5380969875636368, -0.5044856406260765, 0.21694841727180988, -0.0445872132245783, -0.1334185217809445 };
            Check(A, x, 654);
        }
    }
    /// <summary>
    /// Adapter that lets the Adams scheme be passed as an IntegrationStep value; it hands the
    /// Adams5k and Adams5c tables to the generic Adamsn routine.
    /// </summary>
    sealed class AdamsStep : IntegrationStep
    {
        public override list<double[]> apply(double[,] CalculatedPoints, int CalcI, int I0, int I1, Derivative f, list<double[]> fList)
        {
            return IntegrationSchems.Adamsn(IntegrationSchems.Adams5k, IntegrationSchems.Adams5c, CalculatedPoints, CalcI, I0, I1, f, fList);
        }
    }
    /// <summary>
    /// Adapter that passes the RK4 routine as an IntegrationStep value with unchanged arguments.
    /// </summary>
    sealed class RK4Step : IntegrationStep
    {
        public override list<double[]> apply(double[,] CalculatedPoints, int CalcI, int I0, int I1, Derivative f, list<double[]> fList)
        {
            return IntegrationSchems.RK4(CalculatedPoints, CalcI, I0, I1, f, fList);
        }
    }
    /// <summary>
    /// Integrates y' = y from y(0) = 1 over [0, 1], so the end value should be e, and measures how
    /// the error falls as the point count grows for Order 5 and Order 500.
    /// </summary>
    static void TestЗадачиКоши()
    {
        IntegrationStep Adams = new AdamsStep();
        IntegrationStep RK4 = new RK4Step();
        int N = 11;
        double E = Math.E;
        // N points give N - 1 intervals: 10, 21, 219 and 439, so the step shrinks about 2, 10 and
        // 2 times between neighbouring runs.
        double e5_N = Math.Abs(GetExp(N, 1, Adams, RK4, 5) - E);
        double e5_2N = Math.Abs(GetExp(N * 2, 1, Adams, RK4, 5) - E);
        double e5_20N = Math.Abs(GetExp(N * 20, 1, Adams, RK4, 5) - E);
        double e5_40N = Math.Abs(GetExp(N * 40, 1, Adams, RK4, 5) - E);
        double e500_N = Math.Abs(GetExp(N, 1, Adams, RK4, 500) - E);
        double e500_2N = Math.Abs(GetExp(N * 2, 1, Adams, RK4, 500) - E);
        double e500_20N = Math.Abs(GetExp(N * 20, 1, Adams, RK4, 500) - E);
        double e500_40N = Math.Abs(GetExp(N * 40, 1, Adams, RK4, 500) - E);
        // For a scheme of order p, shrinking the step by a factor h divides the error by about
        // h^p. Halving gives about 16 for p = 4 and 32 for p = 5, and a tenfold cut gives 10000 or
        // 100000, matching the targets in the failure message.
        double p1 = e5_N / e5_2N;
        double p2 = e5_2N / e5_20N;
        double p3 = e5_20N / e5_40N;
        double p4 = e500_N / e500_2N;
        double p5 = e500_2N / e500_20N;
        double p6 = e500_20N / e500_40N;
        // Thresholds sit below those ideal ratios to allow for the uneven step ratios and
        // rounding. The Order 500 runs are held to the fourth-order figures.
        if (p1 > 25
            && p2 > 50000
            && p3 > 25
            && p4 > 14
            && p5 > 500
            && p6 > 14)
            Console.WriteLine("success RK/Adams " + ToStr(p1, 5) + " " + ToStr(p2, 5) + " " + ToStr(p3, 5) + " " + ToStr(p4, 5) + " " + ToStr(p5, 5) + " " + ToStr(p6, 5));
        else
            Console.WriteLine("FAILED RK/Adams 16 or 32 ~ " + ToStr(p1, 5) + "; 10000 or 100000 ~ " + ToStr(p2, 5) + "; 16 or 32 ~ " + ToStr(p3, 5) + "; 16 ~ " + ToStr(p4, 5) + "; 10000 ~ " + ToStr(p5, 5) + "; 16 ~ " + ToStr(p6, 5));
    }
    /// <summary>
    /// Adapter giving the boundary test its two-component right-hand side; the three integer
    /// arguments are not read.
    /// </summary>
    sealed class BoundTaskDerivative : BoundDerivative
    {
        public override double[] apply(bool notFirst, int CalcI, int I0, int I1, double x, double[] y)
        {
            // The flag picks one of two right-hand sides over the state y. The second adds the
            // coordinate x to the first component.
            if (notFirst)
                return new double[2] { y[0], y[1] + y[0] };
            else
                return new double[2] { y[0] + x, y[1] + y[0] };
        }
    }
    /// <summary>
    /// Builds Cauchy solutions once on 65 points over [0, 1] and combines them for two sets of
    /// boundary values. Row 1 of each result is checked against 2e^x − x − 1 or 3e^x − x − 1, and
    /// row 2 against its own closed form, to within 1e-7.
    /// </summary>
    static void TestBoundTask()
    {
        //https://ege-study.ru/ru/ege/materialy/matematika/kraevaya-zadacha-011/?ysclid=lko79ntn1j232376717
        BoundDerivative f = new BoundTaskDerivative();
        int M = 65;
        // Both boundary right-hand sides reuse this one table, so the Cauchy problems are
        // integrated only once.
        double[][,] table = BoundTask.PrepareCauchy(0,1,2,M,f);
        // The reference solutions satisfy y0(0) = 1 and y1(1) = e for E, and y0(0) = 2 and y1(1) =
        // 1 for E2. Example: 2e − (e + 3) + 1 + 2 = e. This matches A picking the first component
        // at the left end and B the second at the right end.
        double[,] A= {
            { 1, 0 },
            {0, 0}
        };
        double[,] B ={ { 0,0 },{ 0,1 } };
        double[] E = { 1,Math.Exp(1) };
        double[] E2 = { 2,1};
        double[] R1 = BoundTask.CalcBoundariesTaskCoefficientsFromCauchyTasks(A, B, E, table);
        double[] R2 = BoundTask.CalcBoundariesTaskCoefficientsFromCauchyTasks(A, B, E2, table);
        double[,] R1x = BoundTask.GetBoundTaskSolve(R1, table);
        double[,] R2x = BoundTask.GetBoundTaskSolve(R2, table);
        bool l1 = true;
        double[] ek1 = new double[M];
        double[] ekx1 = new double[M];
        for (int i = 0; i < M; i++)
        {
            // Grid point i of M, so i = 64 gives x = 1.
            double x = (double)i / (M-1);
            ek1[i] = 2*Math.Exp(x) - x - 1 - R1x[1, i];
            ekx1[i] = 3*Math.Exp(x) - x - 1 - R2x[1, i];
            if ((Math.Abs(ek1[i]) > 1e-7 || double.IsNaN(ek1[i])))
            {
                Console.WriteLine("FAILED abs(" + Convert.ToString(ek1[i]) + ") < 1e-7 | i = " + Convert.ToString(i) + " R1x = " + Convert.ToString(R1x[1, i]));
                l1 = false;
            }
            if ((Math.Abs(ekx1[i]) > 1e-7 || double.IsNaN(ekx1[i])))
            {
                Console.WriteLine("FAILED abs(" + Convert.ToString(ekx1[i]) + ") < 1e-7 | i = " + Convert.ToString(i) + " R2x = " + Convert.ToString(R2x[1, i]));
                l1 = false;
            }
        }
        bool l2 = true;
        double[] ek2 = new double[M];
        double[] ekx2 = new double[M];
        // The second component is checked only when every first-component value passed, so one bad
        // run does not flood the console.
        if (l1)
        {
            for (int i = 0; i < M; i++)
            {
                double x = (double)i / (M - 1);
                ek2[i] = 2 * Math.Exp(x) * x - Math.Exp(x) * (Math.Exp(1) + 3) / Math.Exp(1) + x + 2 - R1x[2, i];
                ekx2[i] = 3 * Math.Exp(x) * x - Math.Exp(x) * (3 * Math.Exp(1) + 2) / Math.Exp(1) + x + 2 - R2x[2, i];
                if ((Math.Abs(ek2[i]) > 1e-7 || double.IsNaN(ek2[i])))
                {
                    Console.WriteLine("FAILED abs(" + Convert.ToString(ek2[i]) + ") < 1e-7 | i = " + Convert.ToString(i) + " R1y = " + Convert.ToString(R1x[2, i]));
                    l2 = false;
                }
                if ((Math.Abs(ekx2[i]) > 1e-7 || double.IsNaN(ekx2[i])))
                {
                    Console.WriteLine("FAILED abs(" + Convert.ToString(ekx2[i]) + ") < 1e-7 | i = " + Convert.ToString(i) + " R2y = " + Convert.ToString(R2x[2, i]));
                    l2 = false;
                }
            }
        }
        if (l1 && l2)
            Console.WriteLine("Success bound task");
        else
            Console.WriteLine("FAILED bound task");
    }
    /// <summary>
    /// Runs the four tests in order, then waits for Enter so the console output stays visible.
    /// </summary>
    static void Main()
    {
        TestUpTriangle();
        TestMGauss();
        TestЗадачиКоши();
        TestBoundTask();
        Console.ReadLine();
    }
    /// <summary>
    /// Computes the determinant four ways from one reduction and requires each to match det within
    /// the tolerance set by GetToleranceK. The four are the signed diagonal product, the direct
    /// routine, the routine fed the reduction results, and a routine given a deliberately swapped
    /// row index.
    /// </summary>
    static void AT(double[,] A1, double det, double M)
    {
        int ChangeI;
        double[,] UA;
        var UTRes = MGauss.MatrixToUpTriangle(A1);
        ChangeI = UTRes.Field0;
        UA = UTRes.Field2;
        int[] IND = UTRes.Field1;
        // An odd number of row swaps flips the determinant's sign, so the diagonal product is
        // multiplied by −1 in that case.
        int sigma = (ChangeI & 1) == 1 ? -1 : 1;
        double z1 = MGauss.MultipleMainDiagonalElements(UA, IND);
        double z2 = MGauss.GetDeterminant(A1);
        double z3 = MGauss.GetDeterminant(IND, UA, ChangeI);
        // Swapping the first and last row indices adds one transposition, so the swap count passes
        // as ChangeI + 1 to keep the sign right. IND is changed in place after z3 is computed.
        int i = 0, j = A1.GetLength(0) - 1;
        int ind_temp = IND[i];
        IND[i] = IND[j];
        IND[j] = ind_temp;
        double z4 = MGauss.GetDeterminantNTM(IND,A1,ChangeI+1);
        // A1.Length counts every element, e.g. 25 for 5 by 5 and 42 for 6 by 7, so larger arrays
        // get a looser bound.
        double KK = GetToleranceK(A1.Length,det,M);
        double[] TO = { Math.Abs((det - z1 * sigma) * KK), Math.Abs((det - z2) * KK), Math.Abs((det - z3) * KK), Math.Abs((det - z4) * KK) };
        bool ok = TO[0] < 1 && TO[1] < 1 && TO[2] < 1 && TO[3] < 1;
        // NaN or infinite scaled errors, such as those from a zero determinant, fail explicitly,
        // because comparisons with NaN are always false.
        for (int i2 = 0; i2 < 4; i2++)
            if (double.IsNaN(TO[i2]) || double.IsInfinity(TO[i2])) ok = false;
        if (ok)
            Console.WriteLine("success determinant tol: " + Convert.ToString(Math.Abs((det - z4) * KK)));
        else
        {
            Console.WriteLine("FAILED determinant " + Convert.ToString(det) + " == " + Convert.ToString(z1 * sigma) +
            " == " + Convert.ToString(z2) + " == " + Convert.ToString(z3) + " == " + Convert.ToString(z4)+" / tol: " + Convert.ToString(Math.Abs((det - z4) * KK)));
            printMatrix(A1, MGauss.CreateIndexArray(A1.GetLength(0)));
            // The swap made for z4 is undone, so the triangular matrix prints in its own row order.
            IND[j] = IND[i];
            IND[i] = ind_temp;
            printMatrix(UA, IND);
        }
    }
    /// <summary>
    /// Solves the system four ways and checks that the solutions agree with each other and with x.
    /// It also checks that later calls leave A and the index array unchanged, and that both
    /// reported determinants match a direct determinant.
    /// </summary>
    static void Check(double[,] A, double[] x, double M)
    {
        int L = A.GetLength(0);
        int l = A.GetLength(1);
        double[] x1 = MGauss.Gauss(A);
        double det1;
        double[] x2;
            var tres = MGauss.Gauss(A, true);
            x2 = tres.Field0;
            det1 = tres.Field1;
        // The copy is taken after the first two solves, so d1 only detects changes made by the
        // later index-based solve and triangular reduction.
        var cA = MGauss.MatrixCopy(A);
        
        int[] IND = MGauss.CreateIndexArray(L);
        int[] NTM_IND = MGauss.MatrixCopy<int>(IND);
        // Solves through the index overload with a swap count of 0, starting from an identity row
        // order.
        double[] x3 = MGauss.Gauss(IND, A, false, false, true, 0).Field0;
        double[,] AB;
        int ChangeI;
        int[] IND3;
        var CRes = MGauss.MatrixToUpTriangle(A);
        ChangeI = CRes.Field0;
        IND3 = CRes.Field1;
        AB = CRes.Field2;
        double det3;
        double[] x4;
            // Solves from an already triangular array, passing its row order and swap count, and
            // also returns a determinant.
            var tres3 = MGauss.Gauss(IND3, AB, true, true, false, ChangeI);
            x4 = tres3.Field0;
            det3 = tres3.Field1;

        // Sums absolute differences of every element and index; it must come out at or below
        // 1e-16, in effect exactly zero.
        double d1 = 0;
        for (int i1 = 0; i1 < L; i1++)
        {
            for (int j1 = 0; j1 < l; j1++)
            {
                d1 += Math.Abs(cA[i1, j1] - A[i1, j1]);
            }

            d1 += Math.Abs(IND[i1] - NTM_IND[i1]);
        }

        double dx1 = 0, dx2 = 0, x1n = 0;
        for (int i = 0; i < L; i++)
        {
            dx1 += Math.Abs(x1[i] - x2[i]);
            // Builds the relative root-mean-square error of x1, x3 and x4 against x: sqrt of the
            // mean squared difference divided by the norm of x. x2 is checked only against x1.
            dx2 += Math.Pow(x[i] - x1[i], 2) + Math.Pow(x[i] - x3[i], 2) + Math.Pow(x[i] - x4[i], 2);
            x1n += Math.Pow(x[i], 2);
        }
        dx2 /= 3;
        dx2 = Math.Pow(dx2, 0.5);
        x1n = Math.Pow(x1n, 0.5);
        dx2 /= x1n;
        if (!(dx1 <= 1e-16 * L))
            Console.WriteLine("FAILED cx = |(x1 - x2)| = " + Convert.ToString(dx1) + " <= " + Convert.ToString(1e-16 * L));
        var detcA = MGauss.GetDeterminant(cA);
        // Here the bound is L·M·4e-15 with L the row count. Example: L = 6, M = 60000 allows
        // 1.44e-9, and L = 10, M = 654 allows 2.616e-11.
        var TK = GetToleranceK(L, 1, M);
        if (!(dx2 * TK <= 1))
        {
            Console.WriteLine("FAILED Gauss ca = |(x1 - x2)| = " + Convert.ToString(dx2) + " <= " + Convert.ToString(1/TK));
            printMatrix(x);
            printMatrix(x1);
            printMatrix(x2);
            printMatrix(x3);
            printMatrix(x4);
            Console.WriteLine(": x x1 x2 x3 x4");
        }
        else
            Console.WriteLine("success Gauss " + Convert.ToString(dx2) + " <= " + Convert.ToString(1 / TK));
        if (!(d1 <= 1e-16))
            Console.WriteLine("FAILED ccA = |(cA - A)| = " + Convert.ToString(d1) + " <= " + Convert.ToString(1e-16 * L)+" [MGauss matrix unsafe]");
        // Both determinants must match the direct one almost exactly, with no scaling by M.
        if (!(Math.Abs(det1 - detcA) <= 1e-16) || Math.Abs(det3 - detcA) > 1e-16)
            Console.WriteLine("FAILED determinant failed " + Convert.ToString(detcA) + " = " + Convert.ToString(det1) + " = " + Convert.ToString(det3));
    }
    /// <summary>
    /// Right-hand side y' = k·y for a single component; x and the indices are not used, so the
    /// exact solution is e^(k·x) when y(0) = 1.
    /// </summary>
    sealed class ExpDerivative : Derivative
    {
        readonly double k;
        public ExpDerivative(double k)
        {
            this.k = k;
        }
        public override double[] apply(int CalcI, int I0, int I1, double x, double[] y)
        {
            return new double[1] { k * y[0] };
        }
    }
    /// <summary>
    /// Integrates y' = k·y on L evenly spaced points over [0, 1] from y(0) = 1 and returns the
    /// value at x = 1. With k = 1 this approximates e. With L = 1 the loop never runs and the
    /// result is the initial 1.
    /// </summary>
    static double GetExp(int L,double k,
        IntegrationStep AdamsF,
        IntegrationStep RKF,
        int Order)
    {
        //https://math.semestr.ru/math/euler-schemes.php y' = y yo
        Derivative f = new ExpDerivative(k);
        double[,] A = new double[2,L];
        A[0,0] = 0;
        A[1,0] = 1;
        // Starts with an empty history. The list each step returns feeds the next call, so points
        // must be produced in increasing i order.
        list<double[]> prev = list<double[]>.Nil._N_constant_object;
        for (int i = 1; i < L; i++)
        {
            // x_i = i/(L − 1), so the last point is exactly 1. Example: L = 11 gives a step of
            // 0.1.
            A[0, i] = 1.0 / (L - 1) * i;
            prev = IntegrationSchems.NextIntegrationPoint(prev, A, i, 0, L - 1, f, AdamsF, RKF, Order);
        }
        // Row 1 holds the y values, filled in place by NextIntegrationPoint.
        return A[1, L - 1];
    }
}
