/*
 * Solves a bar structure by repeated linear solves. In each pass, every bar's 12-component state
 * equations are integrated along its length to get a 12 × 12 matrix and a load vector. These are
 * assembled with nodal loads and constraints into one augmented system, which is solved for six
 * unknowns per node, and then each bar's state along its length is recovered. The recovered states
 * feed the next pass through the sx, sy and sz terms that fK and fE interpolate. Passes repeat
 * until the largest change falls below 1e-10 or 12 passes have run. All steps share the static
 * fields Data, initial, result, Kb, L and Iteration, so calls must not overlap, and intermediate
 * matrices are written as text files under a result directory.
 */
using System;
using Nemerle;
using Nemerle.Builtins;
using Nemerle.Collections;

namespace CalcProcessor
{
    /// <summary>
    /// Entry point and solver state in one static class; every step reads or writes the static
    /// fields below instead of passing them as arguments.
    /// </summary>
    public static class CalcProcessor
    {
        /// <summary>
        /// Size of each bar's state vector. Bar matrices split it into six entries for the begin
        /// node and six for the end node, and the start-state R tables have one more row than this
        /// for positions.
        /// </summary>
        private const int EquationsNumber = 12;
        /// <summary>
        /// Number of steps on the main grid along a bar; the start state and the stiffness Cauchy
        /// solve both use StepCount + 1 = 129 points from 0 to the bar length.
        /// </summary>
        private const int StepCount = 128;
        /// <summary>
        /// Step count of the coarser check solve in SetBarSDC, which uses 101 points; fE and the
        /// difference printout scale column indices by the ratio of this constant and StepCount.
        /// </summary>
        private const int CheckStepCount = 100;

        /// <summary>
        /// Pass counter used in output file names. Calc resets it, and CalcSDC increments it once
        /// per pass after the node solve, so kb_ and ks_ files carry the number before the
        /// increment and d_ files the number after it.
        /// </summary>
        private static int Iteration;

        /// <summary>
        /// Node and bar tables of the current problem, set by Calc before anything else runs; every
        /// later lookup by external number goes through its maps.
        /// </summary>
        private static internalData Data;
        /// <summary>
        /// State of the previous pass, or the start state. fE and fK interpolate rows 1, 11 and 12
        /// of its R, and the convergence test compares against it.
        /// </summary>
        private static internalData.inSDC initial;
        /// <summary>
        /// State being built in the current pass: SetK fills its K, Q and X, the node solve fills
        /// inNodes, and SetBarSDC fills R.
        /// </summary>
        private static internalData.inSDC result;
        /// <summary>
        /// Augmented global system of 6L rows and 6L + 1 columns; the last column is the right-hand
        /// side, and MGauss.Gauss receives the whole array.
        /// </summary>
        private static double[,] Kb;
        /// <summary>
        /// Node count of the current pass, not a bar length; the node with serial number s owns
        /// rows and columns 6s to 6s + 5 of Kb.
        /// </summary>
        private static int L;

        static CalcProcessor()
        {
            Iteration = 0;
        }

        /// <summary>
        /// Writes a sequence of matrices to one file, one matrix row per line, with the matrices
        /// stacked directly after one another. The file is emptied first so a rerun does not append
        /// to old output, then each row is appended as soon as it is built. Entries use the "e"
        /// format with six decimals and a fresh NumberFormatInfo, so the decimal point does not
        /// follow the current culture.
        /// </summary>
        private static void printAMatrix(double[][,] arr, string FileName)
        {
            string s = "";
            System.IO.File.WriteAllText(FileName, s);
            if (!System.IO.Directory.Exists("result"))
                System.IO.Directory.CreateDirectory("result");
            for (int k = 0; k < arr.Length; k++)
            {
                for (int i = 0; i < arr[k].GetLength(0); i++)
                {
                    for (int j = 0; j < arr[k].GetLength(1); j++)
                        s += (arr[k][i, j].ToString("e", new System.Globalization.NumberFormatInfo())) + " ";
                    System.IO.File.AppendAllText(FileName, s + "\r\n");
                    s = "";
                }
            }
        }

        /// <summary>
        /// Builds the whole text in memory, one matrix row per line with each entry in "e" format
        /// followed by a space, and writes it in one call that replaces any earlier file.
        /// </summary>
        private static void printMatrix(double[,] arr, string FileName)
        {
            string s = "";
            for (int i = 0; i < arr.GetLength(0); i++)
            {
                for (int j = 0; j < arr.GetLength(1); j++)
                    s += (arr[i, j].ToString("e", new System.Globalization.NumberFormatInfo())) + " ";
                s += "\r\n";
            }
            if (!System.IO.Directory.Exists("result"))
                System.IO.Directory.CreateDirectory("result");
            System.IO.File.WriteAllText(FileName, s);
        }

        /// <summary>
        /// Writes a matrix as fixed-width columns for side-by-side reading. With format "e15" the
        /// value 1 becomes 1.000000000000000e+000, which is 22 characters, so a count of 25 adds
        /// three spaces.
        /// </summary>
        private static void printMatrixF(double[,] arr, string FileName, int count, string format)
        {
            string str = "";
            for (int i = 0; i < arr.GetLength(0); i++)
            {
                for (int j = 0; j < arr.GetLength(1); j++)
                {
                    double n = arr[i, j];
                    string s = n.ToString(format, new System.Globalization.NumberFormatInfo());
                    // Pads one space at a time until the entry reaches count characters; an entry
                    // already that long or longer is appended whole, so a column can grow wider
                    // than count.
                    while (true)
                    {
                        if (s.Length >= count)
                        {
                            str += s;
                            break;
                        }
                        s += " ";
                    }
                }
                // Groups the rows: an extra blank line follows row 1 and then every sixth row
                // after it (rows 7, 13 and so on).
                if (i % 6 == 1)
                    str += "\r\n\r\n";
                else
                    str += "\r\n";
            }
            if (!System.IO.Directory.Exists("result"))
                System.IO.Directory.CreateDirectory("result");
            System.IO.File.WriteAllText(FileName, str);
        }

        /// <summary>
        /// Writes every value on a single line, separated by spaces, in exponent form with 15
        /// decimals; it is used for solution vectors, load vectors and the one-value convergence
        /// file.
        /// </summary>
        private static void printArray(double[] arr, string FileName)
        {
            string s = "";
            for (int i = 0; i < arr.Length; i++)
                s += (arr[i].ToString("e15", new System.Globalization.NumberFormatInfo())) + " ";
            if (!System.IO.Directory.Exists("result"))
                System.IO.Directory.CreateDirectory("result");
            System.IO.File.WriteAllText(FileName, s);
        }

        /// <summary>
        /// Prepares a new input and runs the iteration. Building internalData assigns serial
        /// numbers and writes each bar's axis matrix to a file, the pass counter is zeroed, and the
        /// iteration starts from the IsNull state, whose R tables have positions in row 0 and zeros
        /// everywhere else.
        /// </summary>
        public static OutputData.ConstructionSDC Calc(XmlIOsystem.OutputClass inputData)
        {
            // Must come first, because the start state, the bar matrices and every lookup read
            // Data.
            Data = new internalData(inputData);
            Iteration = 0;

            // The first pass therefore interpolates sx, sy and sz from all-zero rows of this start
            // state.
            CalcSDC(new internalData.inSDC(Data, true));

            return new OutputData.ConstructionSDC();
        }

        /// <summary>
        /// Runs passes until the change is small. Each pass builds fresh bar matrices from the
        /// previous state, assembles and solves the node system, recovers every bar's state, and
        /// measures the largest change against the previous state. The method returns the last
        /// pass's state.
        /// </summary>
        private static internalData.inSDC CalcSDC(internalData.inSDC initialSDC)
        {
            initial = initialSDC;

            while (true)
            {
                //  решение задачи Коши с записью значений в конструкцию inSDC
                result = new internalData.inSDC(Data, false);
                // One KFunction serves all bars; SetK wraps it in a BarFunction that supplies the
                // current bar on every call.
                Function<bool, int, int, int, double, double[], internalData.Bar, double[]> f = new KFunction();

                // Bars are visited in map order, but SetK stores each result at the bar's serial
                // number, so K, Q and X line up with inBarsN whatever the order.
                foreach (var curBarInformation in Data.Bars)
                {
                    var curBar = curBarInformation.Field1;
                    var numb = curBar.SerialNumber;
                    result.SetK(numb, curBar, f);
                }

                // Number of serial-numbered nodes, which is every node that internalData kept.
                L = result.inNodes.Length;
                // Example: 3 nodes give an 18 × 19 array, with columns 0 to 17 for the unknowns
                // and column 18 for the right-hand side.
                Kb = new double[L * 6, L * 6 + 1];

                int barsCount = result.inBars.Length;

                for (int i = 0; i < L * 6; i++)
                {
                    for (int j = 0; j <= L * 6; j++)
                    {
                        Kb[i, j] = 0;
                    }
                }
                // Bar contributions go in first, so that each node's rows are complete before the
                // constraint step below recombines or replaces them.
                for (int i = 0; i < barsCount; ++i)
                {
                    SetLocalK(i);
                }

                // Must follow the bar assembly, because blocked or constrained rows are
                // overwritten in full, right-hand side included; anything added to them afterwards
                // would spoil those equations.
                for (int i = 0; i < L; i++)
                {
                    SetLocalConstrainsAndForces(i);
                }

                // Writes the system as it stands before the solve; the first pass produces kb_0.
                printMatrix(Kb, "result\\kb_" + Convert.ToString(Iteration) + ".txt");
                // ks holds the unknowns in Kb's column order: six per node serial number, the
                // three Transition components first and the three Rotation components after them.
                var ks = MGauss.Gauss(Kb);
                printArray(ks, "result\\ks_" + Convert.ToString(Iteration) + ".txt");

                // Unpacks ks six entries at a time. For example, ks[12..14] become node 2's
                // Transition and ks[15..17] its Rotation.
                for (int i = 0; i < ks.Length / 6; i++)
                {
                    result.inNodes[i] =
                        new internalData.inSDC.NodeU(
                                new BarsCalculator.VinVector(ks[i * 6 + 0], ks[i * 6 + 1], ks[i * 6 + 2]),
                                new BarsCalculator.VinVector(ks[i * 6 + 3], ks[i * 6 + 4], ks[i * 6 + 5]));
                }

                // Must come after the node states are stored, because SetBarSDC reads the values
                // at both end nodes of each bar.
                for (int i = 0; i < Data.Bars.Count; i++)
                {
                    SetBarSDC(i);
                }

                // Incremented before the d_ file is named, so the first pass's change goes to d_1.
                Iteration++;

                // Takes the largest change over every bar, every row from 1 upward and every
                // column. Row 0, which holds positions along the bar in the start state, is left
                // out of the test.
                double max = 0;
                for (int i = 0; i < initial.R.Length; i++)
                {
                    for (int j = 1; j < initial.R[i].GetLength(0); j++)
                    {
                        for (int k = 0; k < initial.R[i].GetLength(1); k++)
                        {
                            var n = result.R[i][j, k];
                            var o = initial.R[i][j, k];
                            // Relative change is used only when the old value's magnitude is above
                            // 1e-9; for near-zero old values the absolute difference is taken
                            // instead. For example, o = 2, n = 2.002 gives 1e-3, while o = 0, n =
                            // 0.002 gives 2e-3.
                            var tmp = System.Math.Abs(o) <= 1E-9 ? System.Math.Abs(n - o) : System.Math.Abs((n - o) / o);
                            max = (tmp <= max ? max : tmp);
                        }
                    }
                }

                var AcceptanceCriteria = max;
                double[] args = { AcceptanceCriteria };
                printArray(args, "result\\d_" + Convert.ToString(Iteration) + ".txt");

                // Stops when the largest change is below 1e-10 or once Iteration passes 11, so at
                // most 12 passes run. Otherwise the new state becomes the reference for the next
                // pass.
                if ((AcceptanceCriteria < 1E-10) || (Iteration > 11))
                {
                    return result;
                }
                else
                {
                    // The next pass interpolates from this state in fK and fE; result is then
                    // replaced by a fresh object at the top of the loop, so the two never refer to
                    // the same state during a pass.
                    initial = result;
                }
            }

        }

        /// <summary>
        /// Right-hand side of a bar's state equations for the check solve in SetBarSDC. Section,
        /// material and load values are evaluated at position t, sx, sy and sz come from the
        /// previous state, and the 12 returned derivatives use only x[0..5], x[10] and x[11]. With
        /// isUniformed set, the loads, the thermal terms and the sx·sz, sx·sy, sy²/2 and sz²/2
        /// terms are left out. A zero E, A, G, I0, Iy or Iz gives infinite or NaN entries rather
        /// than an exception.
        /// </summary>
        private static double[] fE(bool isUniformed, int CalcI, int _I0, int _I1, double t, double[] x, internalData.Bar CurrentBar)
        {
            // Each bar property is a function of the position and the bar length, evaluated afresh
            // at every t.
            var qx = CurrentBar.lFx.Invoke(t, CurrentBar.L);
            var qy = CurrentBar.lFy.Invoke(t, CurrentBar.L);
            var qz = CurrentBar.lFz.Invoke(t, CurrentBar.L);
            var mx = CurrentBar.lMx.Invoke(t, CurrentBar.L);
            var my = CurrentBar.lMy.Invoke(t, CurrentBar.L);
            var mz = CurrentBar.lMz.Invoke(t, CurrentBar.L);
            var E = CurrentBar.E.Invoke(t, CurrentBar.L);
            var A = CurrentBar.A.Invoke(t, CurrentBar.L);
            var G = CurrentBar.G.Invoke(t, CurrentBar.L);
            var aT = CurrentBar.aT.Invoke(t, CurrentBar.L);
            var T0 = CurrentBar.T0.Invoke(t, CurrentBar.L);
            var ty = CurrentBar.ty.Invoke(t, CurrentBar.L);
            var tz = CurrentBar.tz.Invoke(t, CurrentBar.L);
            var Iy = CurrentBar.Iy.Invoke(t, CurrentBar.L);
            var Iz = CurrentBar.Iz.Invoke(t, CurrentBar.L);

            // Sum of the two section values; it divides r1/G in the tenth derivative.
            double I0 = Iy + Iz;

            // The check solve has 100 steps while initial.R has 128, so integer scaling maps CalcI
            // onto a column of initial.R. For example, CalcI 50 gives 50·128/100 = 64.
            int index = CalcI * StepCount / CheckStepCount;
            // The window reaches up to four columns on each side and is clamped to the array.
            // Index 64 gives columns 60 to 68, while index 126 with 129 columns gives 122 to 128.
            int bottomIndex = ((index - 4) <= 0 ? 0 : index - 4);
            int counti = initial.R[CurrentBar.SerialNumber].GetLength(1);
            int topIndex = ((index + 4) >= counti ? counti - 1 : index + 4);

            // Rows 1, 11 and 12 of the previous state give sx, sy and sz. Row 12 is reached
            // through EquationsNumber, so changing that constant also moves the row sz is read
            // from.
            var sx = Interpolation.GetInterpolation(t, 1, initial.R[CurrentBar.SerialNumber], bottomIndex, topIndex);
            var sy = Interpolation.GetInterpolation(t, 11, initial.R[CurrentBar.SerialNumber], bottomIndex, topIndex);
            var sz = Interpolation.GetInterpolation(t, EquationsNumber, initial.R[CurrentBar.SerialNumber], bottomIndex, topIndex);

            var sy2 = sy * sy;
            var sz2 = sz * sz;

            var u1 = x[0];
            var u2 = x[1];
            var u3 = x[2];
            var r1 = x[3];
            var r2 = x[4];
            var r3 = x[5];
            var c2 = x[10];
            var c3 = x[11];

            // The homogeneous variant: the first four derivatives are zero and only the terms that
            // are linear in x remain.
            if (isUniformed)
                return new double[]
                    {
                        0,
                        0,
                        0,
                        0,
                        -sz*u1 - u3 - sx*c3,
                        sy*u1 + u2 + sx*c2,
                        u1/E/A - sy*c2 - sz*c3,
                        c2,
                        c3,
                        r1/G/I0,
                        1/E/Iz*r3,
                        -1/E/Iy*r2
                    };
            else
                return new[]
                    {
                        -qx,
                        qy,
                        qz,
                        -mx,
                        -sz*u1 - u3 - sx*c3 + my + sx*sz,
                        sy*u1 + u2 + sx*c2 + mz - sx*sy,
                        u1/E/A - sy*c2 - sz*c3 + sy2/2 + sz2/2 + aT*T0,
                        c2,
                        c3,
                        r1/G/I0,
                        (1/E*r3 - aT*ty*Iz)/Iz,
                        -(1/E*r2 + aT*tz*Iy)/Iy
                    };
        }

        /// <summary>
        /// Same equations as fE, used for the stiffness solves in SetK. Those run on the same
        /// 129-point grid as the previous state, so CalcI indexes initial.R directly and the window
        /// is CalcI ± 4, clamped; for example, CalcI 2 gives columns 0 to 6.
        /// </summary>
        private static double[] fK(bool isUniformed, int CalcI, int _I0, int _I1, double t, double[] x, internalData.Bar CurrentBar)
        {
            var qx = CurrentBar.lFx.Invoke(t, CurrentBar.L);
            var qy = CurrentBar.lFy.Invoke(t, CurrentBar.L);
            var qz = CurrentBar.lFz.Invoke(t, CurrentBar.L);
            var mx = CurrentBar.lMx.Invoke(t, CurrentBar.L);
            var my = CurrentBar.lMy.Invoke(t, CurrentBar.L);
            var mz = CurrentBar.lMz.Invoke(t, CurrentBar.L);
            var E = CurrentBar.E.Invoke(t, CurrentBar.L);
            var A = CurrentBar.A.Invoke(t, CurrentBar.L);
            var G = CurrentBar.G.Invoke(t, CurrentBar.L);
            var aT = CurrentBar.aT.Invoke(t, CurrentBar.L);
            var T0 = CurrentBar.T0.Invoke(t, CurrentBar.L);
            var ty = CurrentBar.ty.Invoke(t, CurrentBar.L);
            var tz = CurrentBar.tz.Invoke(t, CurrentBar.L);
            var Iy = CurrentBar.Iy.Invoke(t, CurrentBar.L);
            var Iz = CurrentBar.Iz.Invoke(t, CurrentBar.L);

            double I0 = Iy + Iz;

            // No grid scaling here, unlike fE, because both grids have 128 steps.
            int bottomIndex = ((CalcI - 4) <= 0 ? 0 : CalcI - 4);
            int counti = initial.R[CurrentBar.SerialNumber].GetLength(1);
            int topIndex = ((CalcI + 4) >= counti ? counti - 1 : CalcI + 4);

            // Reads the same rows as fE, so the stiffness solve and the check solve integrate the
            // same equations.
            var sx = Interpolation.GetInterpolation(t, 1, initial.R[CurrentBar.SerialNumber], bottomIndex, topIndex);
            var sy = Interpolation.GetInterpolation(t, 11, initial.R[CurrentBar.SerialNumber], bottomIndex, topIndex);
            var sz = Interpolation.GetInterpolation(t, EquationsNumber, initial.R[CurrentBar.SerialNumber], bottomIndex, topIndex);

            var sy2 = sy * sy;
            var sz2 = sz * sz;

            var u1 = x[0];
            var u2 = x[1];
            var u3 = x[2];
            var r1 = x[3];
            var r2 = x[4];
            var r3 = x[5];
            var c2 = x[10];
            var c3 = x[11];

            // Both branches build the same derivative vectors as fE; the two methods differ only
            // in how the interpolation window is found.
            if (isUniformed)
                return new double[]
                    {
                        0,
                        0,
                        0,
                        0,
                        -sz*u1 - u3 - sx*c3,
                        sy*u1 + u2 + sx*c2,
                        u1/E/A - sy*c2 - sz*c3,
                        c2,
                        c3,
                        r1/G/I0,
                        1/E/Iz*r3,
                        -1/E/Iy*r2
                    };
            else
                return new[]
                    {
                        -qx,
                        qy,
                        qz,
                        -mx,
                        -sz*u1 - u3 - sx*c3 + my + sx*sz,
                        sy*u1 + u2 + sx*c2 + mz - sx*sy,
                        u1/E/A - sy*c2 - sz*c3 + sy2/2 + sz2/2 + aT*T0,
                        c2,
                        c3,
                        r1/G/I0,
                        (1/E*r3 - aT*ty*Iz)/Iz,
                        -(1/E*r2 + aT*tz*Iy)/Iy
                    };
        }

        /// <summary>
        /// Adds bar i's 12 × 12 matrix into Kb as four 6 × 6 blocks at the serial numbers of its
        /// begin and end nodes, and subtracts its load vector from the right-hand side. For
        /// example, begin node 0 and end node 2 put K[i][0..5, 6..11] into Kb rows 0 to 5 and
        /// columns 12 to 17. Contributions add up, so bars that share a node are summed at that
        /// node.
        /// </summary>
        private static void SetLocalK(int i)
        {
            // i is a bar serial number; inBarsN turns it into the external number that keys
            // Data.Bars, matching the slot where SetK stored K and Q.
            var bar = Data.Bars.Find(result.inBarsN[i]).Value;
            int n0 = bar.N1.SerialNumber;
            int n1 = bar.N2.SerialNumber;

            for (int j = 0; j < 6; j++)
            {
                for (int k = 0; k < 6; k++)
                {
                    Kb[n0 * 6 + j, n0 * 6 + k] += result.K[i][j + 0, k + 0];
                    Kb[n0 * 6 + j, n1 * 6 + k] += result.K[i][j + 0, k + 6];
                    Kb[n1 * 6 + j, n0 * 6 + k] += result.K[i][j + 6, k + 0];
                    Kb[n1 * 6 + j, n1 * 6 + k] += result.K[i][j + 6, k + 6];
                }
                // The right-hand side takes the negated bar load: the first six entries at the
                // begin node's rows and the last six at the end node's rows.
                Kb[n0 * 6 + j, L * 6] -= result.Q[i][j + 0];
                Kb[n1 * 6 + j, L * 6] -= result.Q[i][j + 6];
            }
        }

        /// <summary>
        /// Adds node i's applied force and moment to the right-hand side, then turns its
        /// translation rows 6i..6i+2 and rotation rows 6i+3..6i+5 into constraint equations where
        /// the node asks for them. A blocked group becomes rows that force the unknowns to zero.
        /// Otherwise, one or two nonzero constraint vectors each replace one row with a zero-sum
        /// equation, and the remaining rows are recombined. With no nonzero vector the assembled
        /// rows are left as they are.
        /// </summary>
        private static void SetLocalConstrainsAndForces(int i)
        {
            int n = result.inNodesN[i];
            var node = Data.Nodes.Find(n).Value;

            // Forces go to rows 6i to 6i + 2 and moments to rows 6i + 3 to 6i + 5 of the last
            // column; the constraint handling below can clear these entries again.
            Kb[i * 6 + 0, L * 6] += node.F[0];
            Kb[i * 6 + 1, L * 6] += node.F[1];
            Kb[i * 6 + 2, L * 6] += node.F[2];
            Kb[i * 6 + 3, L * 6] += node.M[0];
            Kb[i * 6 + 4, L * 6] += node.M[1];
            Kb[i * 6 + 5, L * 6] += node.M[2];


            // Clears the three translation rows, right-hand side included, and puts 1 on each
            // diagonal, so those unknowns solve to zero; KCU1 and KCU2 are then not looked at.
            if (node.BlockU)
            {
                KbToNull(i, 0, 3);
                for (int j = 0; j < 3; j++)
                {
                    Kb[i * 6 + j, i * 6 + j] = 1;
                }
            }
            else
            {
                // A vector counts as given only if some component reaches 1e-15 in size, as
                // IsNotNull checks.
                bool cu1 = IsNotNull(node.KCU1);
                bool cu2 = IsNotNull(node.KCU2);
                if (cu1 && cu2)
                {
                    // Both vectors are given. Row 0 keeps the assembled equations, combined column
                    // by column with u1 (made from KCU1 and KCU2 by the VinVector indexer) through
                    // the VinVector product. The loop runs through column 6L, so the right-hand
                    // side is combined the same way.
                    var u1 = node.KCU1[node.KCU2];
                    for (int j = 0; j < L * 6 + 1; j++)
                    {
                        // The three translation-row entries of each column are read into one
                        // vector before row 0 is overwritten.
                        var uu = new BarsCalculator.VinVector(Kb[i * 6 + 0, j], Kb[i * 6 + 1, j], Kb[i * 6 + 2, j]);
                        Kb[i * 6 + 0, j] = u1 * uu;
                    }
                    // Rows 1 and 2 are cleared, right-hand side included, and become KCU1[0]·u0 +
                    // KCU1[1]·u1 + KCU1[2]·u2 = 0 and the same sum with KCU2.
                    KbToNull(i, 1, 2);
                    for (int j = 0; j < 3; j++)
                    {
                        Kb[i * 6 + 1, i * 6 + j] = node.KCU1[j];
                        Kb[i * 6 + 2, i * 6 + j] = node.KCU2[j];
                    }
                }
                else if (!cu1 && cu2 || cu1 && !cu2)
                {
                    // Exactly one vector is given. Rows 0 and 1 are rebuilt from u0 and u1, and
                    // row 2 becomes the zero-sum equation with uu.
                    var uu = (cu1 ? node.KCU1 : node.KCU2);

                    // A helper vector is made by lowering the third component by half the norm, or
                    // the first one when uu lies along the third axis, so that it is not parallel to
                    // uu and u0 and u1 together with uu span the space.
                    BarsCalculator.VinVector temp = new BarsCalculator.VinVector(uu[0], uu[1], uu[2] - uu.norm() / 2);
                    if (!IsNotNull(uu[temp]))
                        temp = new BarsCalculator.VinVector(uu[0] - uu.norm() / 2, uu[1], uu[2]);
                    var u0 = uu[temp];
                    var u1 = uu[u0];
                    for (int j = 0; j < L * 6 + 1; j++)
                    {
                        // uuu is read before either row is written, so rows 0 and 1 are both
                        // combined from the original entries of that column.
                        var uuu = new BarsCalculator.VinVector(Kb[i * 6 + 0, j], Kb[i * 6 + 1, j], Kb[i * 6 + 2, j]);
                        Kb[i * 6 + 0, j] = u0 * uuu;
                        Kb[i * 6 + 1, j] = u1 * uuu;
                    }
                    // Clears only row 2, whose right-hand side thus stays zero when it is
                    // rewritten with uu's components.
                    KbToNull(i, 2, 1);
                    for (int j = 0; j < 3; j++)
                    {
                        Kb[i * 6 + 2, i * 6 + j] = uu[j];
                    }
                }
            }

            // Same scheme as the translation group, shifted to rows and columns 6i + 3 to 6i + 5.
            if (node.BlockR)
            {
                KbToNull(i, 3, 3);
                for (int j = 3; j < 6; j++)
                {
                    Kb[i * 6 + j, i * 6 + j] = 1;
                }
            }
            else
            {
                bool cr1 = IsNotNull(node.KCR1);
                bool cr2 = IsNotNull(node.KCR2);
                // Both rotation vectors are given: row 3 is combined through KCR1 and KCR2, and
                // rows 4 and 5 become zero-sum equations with KCR1 and KCR2.
                if (cr1 && cr2)
                {
                    var u1 = node.KCR1[node.KCR2];
                    for (int j = 0; j < L * 6 + 1; j++)
                    {
                        var uu = new BarsCalculator.VinVector(Kb[i * 6 + 3, j], Kb[i * 6 + 4, j], Kb[i * 6 + 5, j]);
                        Kb[i * 6 + 3, j] = u1 * uu;
                    }
                    KbToNull(i, 4, 2);
                    for (int j = 0; j < 3; j++)
                    {
                        // j + 3 puts the coefficients in this node's rotation columns.
                        Kb[i * 6 + 4, i * 6 + j + 3] = node.KCR1[j];
                        Kb[i * 6 + 5, i * 6 + j + 3] = node.KCR2[j];
                    }
                }
                else if (!cr1 && cr2 || cr1 && !cr2)
                {
                    // Exactly one rotation vector is given: rows 3 and 4 are combined through u3
                    // and u4, row 5 takes uu's components, and the helper vector is chosen as in
                    // the translation case.
                    var uu = (cr1 ? node.KCR1 : node.KCR2);

                    var temp = new BarsCalculator.VinVector(uu[0], uu[1], uu[2] - uu.norm() / 2);
                    if (!IsNotNull(uu[temp]))
                        temp = new BarsCalculator.VinVector(uu[0] - uu.norm() / 2, uu[1], uu[2]);
                    var u3 = uu[temp];
                    var u4 = uu[u3];
                    for (int j = 0; j < L * 6 + 1; j++)
                    {
                        var uuu = new BarsCalculator.VinVector(Kb[i * 6 + 3, j], Kb[i * 6 + 4, j], Kb[i * 6 + 5, j]);
                        Kb[i * 6 + 3, j] = u3 * uuu;
                        Kb[i * 6 + 4, j] = u4 * uuu;
                    }

                    KbToNull(i, 5, 1);
                    for (int j = 0; j < 3; j++)
                    {
                        Kb[i * 6 + 5, i * 6 + j + 3] = uu[j];
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any of the three components has a size of at least 1e-15. For example,
        /// (0, 0, 1e-16) counts as zero, while (0, 0, 1e-15) does not.
        /// </summary>
        private static bool IsNotNull(BarsCalculator.VinVector V)
        {
            if (System.Math.Abs(V[0]) < 1E-15 &&
                System.Math.Abs(V[1]) < 1E-15 &&
                System.Math.Abs(V[2]) < 1E-15)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Zeros js consecutive rows of node i, starting at offset j0, across all 6L + 1 columns
        /// including the right-hand side. For example, KbToNull(2, 3, 3) clears rows 15, 16 and 17.
        /// </summary>
        private static void KbToNull(int i, int j0, int js)
        {
            for (int j = j0; j < js + j0; j++)
            {
                for (int k = 0; k <= L * 6; k++)
                {
                    Kb[i * 6 + j, k] = 0;
                }

            }
        }

        /// <summary>
        /// Recovers one bar's state after the node solve. The end-node Transition and Rotation
        /// values are combined with each column of CM through the VinVector product to give 12
        /// boundary values, and the Cauchy solutions that SetK stored are combined into result.R. A
        /// second solve on a 101-point grid with fE repeats the calculation, and the file R(n)_pass
        /// shows the main solution next to its difference from that check.
        /// </summary>
        private static void SetBarSDC(int SerialBarNumber)
        {
            // SerialBarNumber indexes the result arrays; inBarsN gives the external number needed
            // for the map lookup.
            int barNumber = result.inBarsN[SerialBarNumber];
            var currentBar = Data.Bars.Find(barNumber).Value;

            // Layout of a: begin-node Transition in 0–2, begin Rotation in 3–5, end Transition in
            // 6–8 and end Rotation in 9–11, one entry per column of CM.
            var a = new double[EquationsNumber];
            for (int i = 0; i < 3; i++)
            {
                var n0 = currentBar.N1.SerialNumber;
                var n1 = currentBar.N2.SerialNumber;
                var temp = new BarsCalculator.VinVector(currentBar.CM[0, i], currentBar.CM[1, i], currentBar.CM[2, i]);
                a[i + 0] = result.inNodes[n0].Transition * temp;
                a[i + 3] = result.inNodes[n0].Rotation * temp;
                a[i + 6] = result.inNodes[n1].Transition * temp;
                a[i + 9] = result.inNodes[n1].Rotation * temp;
            }

            {
                // Swaps the second and third rotation entries at each end and negates the new
                // third one: a[4] = p and a[5] = q become a[4] = q and a[5] = −p. SetKColumn
                // applies the same exchange to the stiffness columns.
                var f1 = a[4];
                a[4] = a[5];
                a[5] = f1;
                a[5] = a[5] * -1;
                var m1 = a[10];
                a[10] = a[11];
                a[11] = m1;
                a[11] = a[11] * -1;
            }

            // The same pair of matrices as C and D in SetK: ones at (i, i + 6) for rows 0–5 of
            // VkoefS, and ones on the diagonal of rows 6–11 of VkoefH.
            var VkoefS = new double[EquationsNumber, EquationsNumber];
            var VkoefH = new double[EquationsNumber, EquationsNumber];
            for (int i = 0; i < EquationsNumber; i++)
            {
                for (int j = 0; j < EquationsNumber; j++)
                {
                    VkoefS[i, j] = 0;
                    VkoefH[i, j] = 0;
                }
            }

            var MidIndex = EquationsNumber / 2;
            for (int i = 0; i < MidIndex; i++)
            {
                VkoefS[i, i + MidIndex] = 1;
            }

            for (var i = MidIndex; i < EquationsNumber; i++)
            {
                VkoefH[i, i] = 1;

            }

            // Reuses the Cauchy solutions that SetK stored in result.X for this bar, so only the
            // boundary values differ from the stiffness step.
            result.R[SerialBarNumber] = BoundTask.GetBoundTaskSolve(
                BoundTask.CalcBoundariesTaskCoefficientsFromCauchyTasks(VkoefS, VkoefH, a, result.X[SerialBarNumber]), result.X[SerialBarNumber]);

            // Check solve: the bar is integrated again with fE on CheckStepCount + 1 = 101 points
            // over [0, L], independently of result.X.
            double x11 = 0;
            double x12 = currentBar.L;
            const int n = EquationsNumber;
            const int pointsCount = CheckStepCount + 1;

            Function<bool, int, int, int, double, double[], double[]> f = new EFunction(currentBar);
            var X = BoundTask.PrepareCauchy(x11, x12, n, pointsCount, f);
            var R = BoundTask.GetBoundTaskSolve(
              BoundTask.CalcBoundariesTaskCoefficientsFromCauchyTasks(VkoefS, VkoefH, a, X), X);

            // Has twice as many rows as R. Row 0 holds the column index k, rows 1 to L copy R's
            // rows, and the rows after those hold R's rows 1 to L − 1 minus the check solution
            // interpolated at the same position.
            var printRX = new double[result.R[SerialBarNumber].GetLength(0) * 2, result.R[SerialBarNumber].GetLength(1)];
            {
                // This local L is R's row count and hides the static node count inside the block.
                var L = result.R[SerialBarNumber].GetLength(0);
                for (var k = 0; k < printRX.GetLength(1); k++)
                {
                    for (var i = 0; i < L; i++)
                    {
                        printRX[i + 1, k] = result.R[SerialBarNumber][i, k];
                    }

                    printRX[0, k] = k;
                }

                for (var k = 0; k < printRX.GetLength(1); k++)
                {
                    for (var i = 1; i < L; i++)
                    {
                        // Maps a column of the 128-step grid onto the 100-step check grid by
                        // integer division; for example, k = 64 gives 64·100/128 = 50, and the
                        // window is Zk ± 2, clamped to R's columns.
                        var Zk = k * CheckStepCount / StepCount;
                        var gf = Zk - 2 < 0 ? 0 : Zk - 2;
                        var hf = Zk + 2 >= R.GetLength(1) ? R.GetLength(1) - 1 : Zk + 2;
                        // printRX[1, k] is R's row 0 at column k and serves as the position t at
                        // which row i of the check result is interpolated.
                        var inter = Interpolation.GetInterpolation(printRX[1, k], i, R, gf, hf);

                        printRX[i + L, k] = result.R[SerialBarNumber][i, k] - inter;
                    }
                }
            }

            // One file per bar and pass, with 25 characters per entry in "e15" format.
            printMatrixF(printRX, "result\\R(" + Convert.ToString(SerialBarNumber) + ")_" + Convert.ToString(Iteration) + ".txt", 25, "e15");
        }

        /// <summary>
        /// Node and bar tables built from the input. Nodes that begin or end a bar get consecutive
        /// serial numbers in order of first use, bars are numbered in BarList order, and every
        /// other node is dropped, including a node used only as a bar's XY reference.
        /// </summary>
        public class internalData
        {
            public internalData(XmlIOsystem.OutputClass inputData)
            {
                // Nemerle's Map is immutable, so Add and Remove return a new map and each call
                // reassigns the variable.
                var Nodes = new Map<int, Node>();
                var Bars = new Map<int, Bar>();

                int barCount = 0, nodeCount = 0;
                // Every node starts with serial number −1, meaning no bar has reached it yet.
                foreach (var curNode in inputData.NodeList)
                    Nodes = Nodes.Add(curNode.Key, new Node(curNode.Key, -1, curNode.Value.X, curNode.Value.Y, curNode.Value.Z,
                        curNode.Value.Force,
                        curNode.Value.Moment,
                        curNode.Value.KinematicConstrainsF1,
                        curNode.Value.KinematicConstrainsF2,
                        curNode.Value.KinematicConstrainsM1,
                        curNode.Value.KinematicConstrainsM2,
                        curNode.Value.blockTransitions, curNode.Value.blockRotate));
                foreach (var curBar in inputData.BarList)
                {
                    var CrossAreaNumberBar = curBar.Value.CrossAreaNumber;
                    var materialNumberBar = curBar.Value.MaterialNumber;
                    var LoadNumberBar = curBar.Value.LoadsNumber;

                    // The Node objects are shared with the map, so a serial number set below is
                    // seen through Nodes as well.
                    var N1 = Nodes.Find(curBar.Value.BeginNode).Value;
                    var N2 = Nodes.Find(curBar.Value.EndNode).Value;
                    var N3 = Nodes.Find(curBar.Value.XYNodeNumber).Value;
                    // Serial numbers follow the order in which bars first reach each node. For
                    // example, bars 1→5 and then 5→9 give nodes 1, 5 and 9 the serial numbers 0, 1
                    // and 2.
                    if (N1.SerialNumber == -1)
                    {
                        N1.SerialNumber = nodeCount;
                        nodeCount++;
                    }
                    if (N2.SerialNumber == -1)
                    {
                        N2.SerialNumber = nodeCount;
                        nodeCount++;
                    }
                    // The bar's section, material and load entries are indices into FuncsList, and
                    // the bar stores the functions they resolve to; barCount becomes its serial
                    // number.
                    Bars = Bars.Add(curBar.Key, new Bar(
                        curBar.Key, barCount,
                        inputData.FuncsList[inputData.CrossAreaList[CrossAreaNumberBar].A].Proc,
                        inputData.FuncsList[inputData.CrossAreaList[CrossAreaNumberBar].Iz].Proc,
                        inputData.FuncsList[inputData.CrossAreaList[CrossAreaNumberBar].Iy].Proc,
                        inputData.FuncsList[inputData.CrossAreaList[CrossAreaNumberBar].Zp].Proc,
                        inputData.FuncsList[inputData.CrossAreaList[CrossAreaNumberBar].Zm].Proc,
                        inputData.FuncsList[inputData.CrossAreaList[CrossAreaNumberBar].Yp].Proc,
                        inputData.FuncsList[inputData.CrossAreaList[CrossAreaNumberBar].Ym].Proc,
                        inputData.FuncsList[inputData.MaterialList[materialNumberBar].E].Proc,
                        inputData.FuncsList[inputData.MaterialList[materialNumberBar].G].Proc,
                        inputData.FuncsList[inputData.MaterialList[materialNumberBar].aT].Proc,
                        inputData.FuncsList[inputData.LoadList[LoadNumberBar].LoadF[0]].Proc,
                        inputData.FuncsList[inputData.LoadList[LoadNumberBar].LoadF[1]].Proc,
                        inputData.FuncsList[inputData.LoadList[LoadNumberBar].LoadF[2]].Proc,
                        inputData.FuncsList[inputData.LoadList[LoadNumberBar].LoadM[0]].Proc,
                        inputData.FuncsList[inputData.LoadList[LoadNumberBar].LoadM[1]].Proc,
                        inputData.FuncsList[inputData.LoadList[LoadNumberBar].LoadM[2]].Proc,
                        inputData.FuncsList[inputData.LoadList[LoadNumberBar].T0].Proc,
                        inputData.FuncsList[inputData.LoadList[LoadNumberBar].Tz].Proc,
                        inputData.FuncsList[inputData.LoadList[LoadNumberBar].Ty].Proc,
                        N1, N2, N3
                        ));
                    barCount++;
                }
                this.Bars = Bars;
                // foreach evaluates the map once, so reassigning Nodes inside the loop does not
                // disturb the enumeration.
                foreach (var k in Nodes)
                    if (k.Field1.SerialNumber == -1)
                        Nodes = Nodes.Remove(k.Field1.Number);
                this.Nodes = Nodes;
            }

            /// <summary>
            /// Keyed by external bar number; Bar.SerialNumber gives the index into the inSDC
            /// arrays.
            /// </summary>
            public readonly Map<int, Bar> Bars;
            /// <summary>
            /// Keyed by external node number and holding only nodes that have a serial number.
            /// </summary>
            public readonly Map<int, Node> Nodes;

            /// <summary>
            /// One bar: its end nodes and reference node, its section, material and load functions
            /// of position, and the length and axis matrix derived from node coordinates.
            /// </summary>
            public class Bar
            {
                public readonly int Number;
                public readonly int SerialNumber;
                public readonly Node N1, N2, N3;
                public readonly BarsCalculator.VinVector Lv;
                public readonly double L;
                public readonly XmlIOsystem.CalclulatorFunction A, Iz, Iy, Zp, Zm, Yp, Ym, E, G, aT;
                public readonly XmlIOsystem.CalclulatorFunction lFx, lFy, lFz, lMx, lMy, lMz,
                                                  T0, tz, ty;
                /// <summary>
                /// 3 × 3 matrix whose columns are the unit bar direction, V1 and V2, in the frame
                /// of the node coordinates.
                /// </summary>
                public readonly double[,] CM;
                public readonly BarsCalculator.VinVector V1;
                public readonly BarsCalculator.VinVector V2;

                /// <summary>
                /// Stores the functions and derives the geometry. Lv runs from N1 to N2, V2 is
                /// built from Lv and the direction to N3, and V1 from V2 and Lv, each normalized.
                /// Constructing a bar also writes CM to result\CM(number).txt.
                /// </summary>
                public Bar(int aNumber, int SN,
                        XmlIOsystem.CalclulatorFunction aA, XmlIOsystem.CalclulatorFunction aIz, XmlIOsystem.CalclulatorFunction aIy,
                        XmlIOsystem.CalclulatorFunction aZp, XmlIOsystem.CalclulatorFunction aZm, XmlIOsystem.CalclulatorFunction aYp, XmlIOsystem.CalclulatorFunction aYm,
                        XmlIOsystem.CalclulatorFunction aE, XmlIOsystem.CalclulatorFunction aG, XmlIOsystem.CalclulatorFunction aaT,
                        XmlIOsystem.CalclulatorFunction alFx, XmlIOsystem.CalclulatorFunction alFy, XmlIOsystem.CalclulatorFunction alFz,
                        XmlIOsystem.CalclulatorFunction alMx, XmlIOsystem.CalclulatorFunction alMy, XmlIOsystem.CalclulatorFunction alMz,
                        XmlIOsystem.CalclulatorFunction aT0, XmlIOsystem.CalclulatorFunction atz, XmlIOsystem.CalclulatorFunction aty,
                        Node aN1, Node aN2, Node aN3
                    )
                {
                    Number = aNumber;
                    SerialNumber = SN;
                    N1 = aN1;
                    N2 = aN2;
                    N3 = aN3;

                    A = aA;
                    Iz = aIz;
                    Iy = aIy;
                    Zp = aZp;
                    Zm = aZm;
                    Yp = aYp;
                    Ym = aYm;
                    E = aE;
                    G = aG;
                    aT = aaT;

                    lFx = alFx;
                    lFy = alFy;
                    lFz = alFz;
                    lMx = alMx;
                    lMy = alMy;
                    lMz = alMz;
                    T0 = aT0;
                    tz = atz;
                    ty = aty;

                    Lv = N2 - N1;
                    L = Lv.norm();
                    V2 = (Lv[N3 - N1]).normalize();
                    V1 = (V2[Lv]).normalize();

                    CM = new double[3, 3];
                    for (int j = 0; j < 3; j++)
                    {
                        // A zero length gives infinite or NaN entries in this column, since L
                        // divides Lv.
                        CM[j, 0] = Lv[j] / L;
                        CM[j, 1] = V1[j];
                        CM[j, 2] = V2[j];
                    }

                    CalcProcessor.printMatrix(CM, "result\\CM(" + Convert.ToString(Number) + ").txt");
                }
            }

            /// <summary>
            /// A node's coordinates, applied force and moment, up to two constraint vectors each
            /// for translation and rotation, and block flags. SerialNumber is the only field that
            /// can change; −1 marks a node that no bar has reached yet.
            /// </summary>
            public class Node
            {
                public readonly BarsCalculator.VinVector Coordinate;
                public readonly int Number;
                public int SerialNumber;
                public readonly BarsCalculator.VinVector F, M;
                public readonly BarsCalculator.VinVector KCU1, KCU2, KCR1, KCR2;
                public readonly bool BlockU;
                public readonly bool BlockR;

                /// <summary>
                /// Coordinate difference, used for bar vectors such as N2 − N1.
                /// </summary>
                public static BarsCalculator.VinVector operator -(Node N1, Node N2)
                {
                    return N1.Coordinate - N2.Coordinate;
                }

                public Node(int Num, int SN, double X, double Y, double Z,
                        BarsCalculator.VinVector aF, BarsCalculator.VinVector aM,
                        BarsCalculator.VinVector aKCU1, BarsCalculator.VinVector aKCU2, BarsCalculator.VinVector aKCR1, BarsCalculator.VinVector aKCR2,
                        bool aBlockU, bool aBlockR)
                {
                    Number = Num;
                    SerialNumber = SN;
                    F = aF;
                    M = aM;
                    Coordinate = new BarsCalculator.VinVector(X, Y, Z);
                    KCU1 = aKCU1;
                    KCU2 = aKCU2;
                    KCR1 = aKCR1;
                    KCR2 = aKCR2;
                    BlockU = aBlockU;
                    BlockR = aBlockR;
                }
            }

            /// <summary>
            /// One pass's state. It holds, per bar, the Cauchy solutions X, the 12 × 12 matrix K,
            /// the load vector Q and the state table R, plus the solved node values. All arrays are
            /// indexed by serial number, and inNodesN and inBarsN map serial numbers back to
            /// external numbers.
            /// </summary>
            public class inSDC
            {
                public readonly NodeU[] inNodes;
                public readonly double[][,] inBars;
                /// <summary>
                /// X[b] holds the matrices PrepareCauchy returned for bar b; GetXKF reads matrix 0
                /// and matrices 1 to 12.
                /// </summary>
                public readonly double[][][,] X;
                /// <summary>
                /// R[b] has a row 0 followed by one row per state component; in the start state row
                /// 0 holds positions along the bar.
                /// </summary>
                public readonly double[][,] R;
                public readonly int[] inNodesN;
                public readonly int[] inBarsN;
                /// <summary>
                /// Bar matrix in the node-coordinate frame, with rows and columns 0–5 for the begin
                /// node and 6–11 for the end node.
                /// </summary>
                public readonly double[][,] K;
                /// <summary>
                /// Bar load vector, laid out like K's rows.
                /// </summary>
                public readonly double[][] Q;

                /// <summary>
                /// Solved node values: three Transition components and three Rotation components
                /// taken from the global solution.
                /// </summary>
                public struct NodeU
                {
                    public readonly BarsCalculator.VinVector Transition;
                    public readonly BarsCalculator.VinVector Rotation;

                    public NodeU(BarsCalculator.VinVector Transition, BarsCalculator.VinVector Rotation)
                    {
                        this.Rotation = Rotation;
                        this.Transition = Transition;
                    }
                }

                /// <summary>
                /// Binds one bar to the seven-argument right-hand side, so PrepareCauchy can call
                /// it with six arguments; each call passes the stored bar along.
                /// </summary>
                private sealed class BarFunction : Function<bool, int, int, int, double, double[], double[]>
                {
                    private readonly Function<bool, int, int, int, double, double[], Bar, double[]> f;
                    private readonly Bar currentBar;

                    public BarFunction(Function<bool, int, int, int, double, double[], Bar, double[]> af, Bar aCurrentBar)
                    {
                        f = af;
                        currentBar = aCurrentBar;
                    }

                    public override double[] apply(bool isUniformed, int CalcI, int _I0, int _I1, double t, double[] x)
                    {
                        return f.apply(isUniformed, CalcI, _I0, _I1, t, x, currentBar);
                    }
                }

                /// <summary>
                /// Builds bar BarNumber's matrix K and load vector Q. The equations are integrated
                /// once over 129 points into X. Then GetKs and GetXKF turn a boundary vector into a
                /// 12-entry end response: with all-zero values for Q, and with each unit vector for
                /// one column of K. The columns are taken relative to Q, and both results are
                /// finally turned from the bar's axes into the node-coordinate frame through CM.
                /// </summary>
                public void SetK(int BarNumber, Bar currentBar, Function<bool, int, int, int, double, double[], Bar, double[]> f)
                {
                    var N = EquationsNumber;
                    var Kt = new double[N, N];
                    // Kt holds the matrix in the bar's own axes; K is filled only at the end, from
                    // Kt.
                    K[BarNumber] = new double[N, N];
                    for (var i = 0; i < N; i++)
                    {
                        for (var j = 0; j < N; j++)
                        {
                            K[BarNumber][i, j] = 0;
                        }
                    }

                    var C = new double[N, N];
                    var D = new double[N, N];
                    for (int i = 0; i < N; i++)
                    {

                        for (var j = 0; j < N; j++)
                        {
                            C[i, j] = 0;
                            D[i, j] = 0;
                        }
                    }

                    // C has ones at (i, i + 6) for rows 0–5, and D has ones on the diagonal of
                    // rows 6–11.
                    int MidIndex = N / 2;
                    for (int i = 0; i < MidIndex; i++)
                    {
                        C[i, i + MidIndex] = 1;
                    }

                    for (var i = MidIndex; i < N; i++)
                    {
                        D[i, i] = 1;

                    }

                    // Integrates over [0, L] with 129 points, matching the previous state's grid
                    // so fK can use the step index as a column directly.
                    X[BarNumber] = BoundTask.PrepareCauchy(0, currentBar.L, N, 129, new BarFunction(f, currentBar));

                    CalcProcessor.printAMatrix(X[BarNumber],
                        "result\\X(" + Convert.ToString(BarNumber) + ")_" + Convert.ToString(Iteration) + ".txt");

                    // b is the unit vector for entry j, or all zero when j is negative; for
                    // example, j = 3 gives b[3] = 1. The returned coefficients weight the
                    // solutions in X.
                    double[] GetKs(double[,] aC, double[,] aD, int j)
                    {
                        double[] b = new double[N];
                        for (int i = 0; i < N; i++)
                            b[i] = 0;
                        if (j >= 0)
                            b[j] = 1;

                        return BoundTask.CalcBoundariesTaskCoefficientsFromCauchyTasks(aC, aD, b, X[BarNumber]);
                    }

                    // Forms the end response from the weights K, a parameter that hides the K
                    // field. For each of the first six state rows it takes matrix 0 plus the
                    // weighted sum of matrices 1 to 12, negated at the first column and kept as is
                    // at the last column. Entries 1, 2, 4 and 5 of each half then change sign.
                    double[] GetXKF(double[] K)
                    {
                        var Kf = new double[N];
                        // Index of the last grid column, 128 for 129 points.
                        var lX = X[BarNumber][0].GetLength(1) - 1;
                        for (var ki = 0; ki < N / 2; ki++)
                        {
                            Kf[ki + 0] = -X[BarNumber][0][ki + 1, 0];
                            Kf[ki + N / 2] = X[BarNumber][0][ki + 1, lX];
                        }
                        for (var ki = 0; ki < N / 2; ki++)
                        {
                            for (var ji = 1; ji < N + 1; ji++)
                            {
                                Kf[ki + 0] -= X[BarNumber][ji][ki + 1, 0] * K[ji - 1];
                                Kf[ki + N / 2] += X[BarNumber][ji][ki + 1, lX] * K[ji - 1];
                            }
                        }
                        Kf[1] = Kf[1] * (-1);
                        Kf[2] = Kf[2] * (-1);
                        Kf[4] = Kf[4] * (-1);
                        Kf[5] = Kf[5] * (-1);
                        Kf[7] = Kf[7] * (-1);
                        Kf[8] = Kf[8] * (-1);
                        Kf[10] = Kf[10] * (-1);
                        Kf[11] = Kf[11] * (-1);
                        return Kf;
                    }

                    // Computes the response to a unit boundary value i, minus Q, so it keeps only
                    // the part that scales with that value. For i = 4 or 10 it lands in column i +
                    // 1, and for i = 5 or 11 in column i − 1 with the sign flipped. Every other i
                    // lands in column i.
                    void SetKColumn(double[,] aC, double[,] aD, int i)
                    {
                        double[] TempK0 = GetKs(aC, aD, i);


                        var TempKt = GetXKF(TempK0);

                        if (i == 5 || i == 11)
                        {
                            for (int j = 0; j < N; j++)
                            {
                                Kt[j, i - 1] = (-1) * (TempKt[j] - Q[BarNumber][j]);
                            }
                        }
                        else
                        {
                            if (i == 4 || i == 10)
                            {
                                for (var j = 0; j < N; j++)
                                {
                                    Kt[j, i + 1] = TempKt[j] - Q[BarNumber][j];
                                }
                            }
                            else
                            {
                                for (var j = 0; j < N; j++)
                                {
                                    Kt[j, i] = TempKt[j] - Q[BarNumber][j];
                                }
                            }
                        }
                    }

                    // Q must be set before the column loop, since each column subtracts it; it is
                    // replaced by its rotated form only after all columns are done.
                    Q[BarNumber] = GetXKF(GetKs(C, D, -1));

                    for (int i = 0; i < N; i++)
                    {
                        SetKColumn(C, D, i);
                    }

                    double[] Q0 = new double[N];

                    for (int i = 0; i < N; i++)
                    {
                        Q0[i] = 0;
                    }

                    // Rotates each group of three entries by CM; for example, Q0[3] = CM[0,0]·Q[3]
                    // + CM[0,1]·Q[4] + CM[0,2]·Q[5].
                    for (int i = 0; i < 3; i++)
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            foreach (var k in new[] { 0, 3, 6, 9 })
                            {
                                Q0[i + k] += currentBar.CM[i, j] * Q[BarNumber][j + k];
                            }
                        }

                    }

                    Q[BarNumber] = Q0;


                    //Получение матрицы жесткости k
                    var CMat = new double[N, N];
                    for (var i = 0; i < N; i++)
                    {
                        for (var j = 0; j < N; j++)
                        {
                            CMat[i, j] = 0;
                        }
                    }

                    // Puts CM in each of the four 3 × 3 diagonal blocks, one for each group of
                    // three entries.
                    foreach (var p in new[] { 0, 3, 6, 9 })
                    {
                        for (var j = 0; j < 3; j++)
                        {
                            for (var k = 0; k < 3; k++)
                            {
                                CMat[j + p, k + p] = currentBar.CM[j, k];
                            }
                        }
                    }

                    // Computes K = CMat · Kt · CMat transposed, term by term, over 12⁴ = 20736
                    // products.
                    for (var i = 0; i < N; i++)
                    {
                        for (var j = 0; j < N; j++)
                        {
                            for (var t = 0; t < N; t++)
                            {
                                for (var q = 0; q < N; q++)
                                {
                                    K[BarNumber][i, q] += CMat[i, j] * Kt[j, t] * CMat[q, t];
                                }
                            }
                        }
                    }

                    CalcProcessor.printArray(Q[BarNumber], "result\\Q(" + Convert.ToString(BarNumber) + ")_" + Convert.ToString(Iteration) + ".txt");
                    CalcProcessor.printMatrix(K[BarNumber], "result\\k(" + Convert.ToString(BarNumber) + ")_" + Convert.ToString(Iteration) + ".txt");
                }

                /// <summary>
                /// Allocates the per-bar arrays and fills the serial-to-external number maps. With
                /// IsNull true each R[i] is 13 × 129, with positions in row 0 and zeros in rows
                /// 1–12. Otherwise R stays unallocated for SetBarSDC to fill.
                /// </summary>
                public inSDC(internalData Data, bool IsNull)
                {
                    inBars = new double[Data.Bars.Count][,];
                    inBarsN = new int[Data.Bars.Count];
                    X = new double[Data.Bars.Count][][,];
                    R = new double[Data.Bars.Count][,];
                    Q = new double[Data.Bars.Count][];
                    K = new double[Data.Bars.Count][,];


                    int NodesCount = 0;
                    // Counts nodes with a serial number, which after internalData's removal is
                    // every node in the map.
                    foreach (var k in Data.Nodes)
                        if (k.Field1.SerialNumber != -1)
                            NodesCount++;
                    inNodes = new NodeU[NodesCount];
                    inNodesN = new int[NodesCount];
                    // inNodesN[s] is the external number of the node with serial number s; serial
                    // numbers run from 0 to the count minus 1, so each slot is filled once.
                    foreach (var k in Data.Nodes)
                        if (k.Field1.SerialNumber != -1)
                            inNodesN[k.Field1.SerialNumber] = k.Field1.Number;

                    foreach (var k in Data.Bars)
                        inBarsN[k.Field1.SerialNumber] = k.Field1.Number;

                    for (var i = 0; i < inBars.Length; i++)
                    {
                        inBars[i] = new double[EquationsNumber, StepCount];
                        for (var j = 0; j < EquationsNumber; j++)
                        {
                            for (var k = 0; k < StepCount; k++)
                            {
                                inBars[i][j, k] = 0;
                            }
                        }
                        // Bar length, not the static node count.
                        var L = Data.Bars.Find(inBarsN[i]).Value.L;
                        if (IsNull)
                        {
                            R[i] = new double[13, 129];
                            for (var j = 0; j <= StepCount; j++)
                            {
                                // Positions from 0 to L in 128 equal steps; for example, L = 2
                                // gives 0.015625 per column and 1.0 at column 64.
                                R[i][0, j] = j * L / (StepCount);
                                for (var k = 1; k <= EquationsNumber; k++)
                                {
                                    R[i][k, j] = 0;
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Result types for Calc's return value: per-bar variable tables and per-node arrays u and
        /// F.
        /// </summary>
        public static class OutputData
        {
            public struct ConstructionSDC
            {
                public readonly SDC[] BarsSDC;
                public readonly NodeUF[] NodesUF;

                public ConstructionSDC(SDC[] aBarsSDC, NodeUF[] aNodesUF)
                {
                    BarsSDC = aBarsSDC;
                    NodesUF = aNodesUF;
                }
            }
            
            public struct NodeUF
            {
                public readonly int NodeNumber;
                public readonly double[] u;
                public readonly double[] F;

                public NodeUF(int aNodeNumber, double[] au, double[] aF)
                {
                    NodeNumber = aNodeNumber;
                    u = au;
                    F = aF;
                }
            }

            public struct SDC
            {
                public readonly int BarNumber;
                public readonly double[][] Vars;

                internal SDC(int aBarNumber, double[][] aVars)
                {
                    BarNumber = aBarNumber;
                    Vars = aVars;
                }
            }

        }

        /// <summary>
        /// Forwards to fK; the bar arrives with each call through BarFunction.
        /// </summary>
        private sealed class KFunction : Function<bool, int, int, int, double, double[], internalData.Bar, double[]>
        {
            public override double[] apply(bool isUniformed, int CalcI, int _I0, int _I1, double t, double[] x, internalData.Bar CurrentBar)
            {
                return fK(isUniformed, CalcI, _I0, _I1, t, x, CurrentBar);
            }
        }

        /// <summary>
        /// Holds one bar and forwards to fE for the check solve in SetBarSDC.
        /// </summary>
        private sealed class EFunction : Function<bool, int, int, int, double, double[], double[]>
        {
            private readonly internalData.Bar currentBar;

            public EFunction(internalData.Bar aCurrentBar)
            {
                currentBar = aCurrentBar;
            }

            public override double[] apply(bool isUniformed, int CalcI, int _I0, int _I1, double t, double[] x)
            {
                return fE(isUniformed, CalcI, _I0, _I1, t, x, currentBar);
            }
        }
    }
}
