/*
 * Solves a linear system by Gaussian elimination with partial pivoting and derives the determinant
 * from the same triangular form. The input is an augmented matrix: one row per equation, with the
 * free terms in the last column. Rows are never moved; instead an index array maps each logical
 * row position to a physical row of the matrix. Pivoting swaps entries in that array and counts
 * the swaps. The determinant is the product of the pivots, negated when the swap count is odd, and
 * back substitution reads the triangle through the same index array.
 */
using System;

namespace CalcProcessor
{
  public static class MGauss
  {
    /// <summary>
    /// Element-by-element copy, so elimination can run on the copy and leave the caller's matrix
    /// unchanged.
    /// </summary>
    public static double[,] MatrixCopy(double[,] Matrix)
    {
      int L1 = Matrix.GetLength(0);
      int L2 = Matrix.GetLength(1);
      double[,] Tmp = new double[L1, L2];
      for (int i = 0; i < L1; ++i)
        for (int j = 0; j < L2; ++j)
          Tmp[i, j] = Matrix[i, j];
      return Tmp;
    }

    public static T[] MatrixCopy<T>(T[] Matrix)
    {
      int L1 = Matrix.GetLength(0);
      T[] Tmp = new T[L1];
      for (int i = 0; i < L1; ++i)
        Tmp[i] = Matrix[i];
      return Tmp;
    }

    /// <summary>
    /// Triangulates column CurrentColumn, then recurses on the next column. It mutates both Matrix
    /// and Indexes in place, so one recursion level runs per row.
    /// </summary>
    public static void MatrixToUpTriangle(int[] Indexes, double[,] Matrix,
                                          ref int PermutationCount,
                                          int CurrentColumn)
    {
      int L1 = Matrix.GetLength(0);
      int L2 = Matrix.GetLength(1);
      // Each row needs a pivot column, so there must be at least as many columns as rows; an
      // augmented n×(n+1) system passes.
      if (L1 > L2)
        throw new ArgumentException("Matrix dimensions L2 > L1 required", "Matrix");
      if (CurrentColumn < L1)
      {
        int i = CurrentColumn;
        int ti = i + 1;
        double maxValue = Math.Abs(Matrix[Indexes[i], i]);
        int maxRow = i;
        while (ti < L1)
        {
          double ti_tmp = Math.Abs(Matrix[Indexes[ti], i]);
          // Replaces the pivot only on a strictly larger absolute value, so on a tie the earlier
          // row stays.
          if (!(ti_tmp <= maxValue))
          {
            maxValue = ti_tmp;
            maxRow = ti;
          }
          ++ti;
        }
        {
          // The pivot row is swapped only inside the index array. Each real swap adds one to
          // PermutationCount, which later sets the determinant's sign.
          int l = Indexes[CurrentColumn];
          int m = Indexes[maxRow];
          if (CurrentColumn != maxRow)
          {
            Indexes[CurrentColumn] = m;
            Indexes[maxRow] = l;
            PermutationCount += 1;
          }
        }

        // Clears column CurrentColumn in every row below the pivot.
        for (int j = CurrentColumn + 1; j < L1; ++j)
          SubLine(Indexes, Matrix, L2, CurrentColumn, j);
        MatrixToUpTriangle(Indexes, Matrix, ref PermutationCount, CurrentColumn + 1);
      }
    }

    public static int[] CreateIndexArray(int L)
    {
      int[] Indexes = new int[L];
      for (int i = 0; i < L; ++i)
        Indexes[i] = i;
      return Indexes;
    }

    /// <summary>
    /// Returns the swap count, the row mapping and a triangulated copy; the input matrix is not
    /// modified.
    /// </summary>
    public static Nemerle.Builtins.Tuple<int, int[], double[,]> MatrixToUpTriangle(double[,] Matrix)
    {
      double[,] Tmp = MatrixCopy(Matrix);
      int[] Indexes = CreateIndexArray(Matrix.GetLength(0));
      int PermutationCount = 0;
      MatrixToUpTriangle(Indexes, Tmp, ref PermutationCount, 0);
      return new Nemerle.Builtins.Tuple<int, int[], double[,]>(PermutationCount, Indexes, Tmp);
    }

    public static double MultipleMainDiagonalElements(double[,] Matrix, int[] Indexes)
    {
      int L1 = Matrix.GetLength(0);
      int L2 = Matrix.GetLength(1);
      int m = Math.Min(L1, L2);
      // An empty matrix yields 0.0 rather than the empty product 1.
      if (m < 1) return 0.0;
      else
      {
        double newDet = Matrix[Indexes[0], 0];
        for (int i = 1; i < m; ++i)
          newDet *= Matrix[Indexes[i], i];
        return newDet;
      }
    }

    public static double MultipleMainDiagonalElements(double[,] Matrix)
    {
      // An identity mapping multiplies the stored diagonal as is, with no pivot reordering.
      int[] Indexes = CreateIndexArray(Matrix.GetLength(0));
      return MultipleMainDiagonalElements(Matrix, Indexes);
    }

    public static double GetDeterminant(double[,] Matrix)
    {
      Nemerle.Builtins.Tuple<int, int[], double[,]> triangle = MatrixToUpTriangle(Matrix);
      int PermutationCount = triangle.Field0;
      int[] Indexes = triangle.Field1;
      double[,] TriangleMatrix = triangle.Field2;
      return GetDeterminant(Indexes, TriangleMatrix, PermutationCount);
    }

    /// <summary>
    /// Triangulates a copy but reorders the caller's Indexes in place, continuing from the given
    /// swap count.
    /// </summary>
    public static double GetDeterminantNTM(int[] Indexes, double[,] Matrix, int PermutationCount)
    {
      double[,] Tmp = MatrixCopy(Matrix);
      int Tmp_PC = PermutationCount;
      MatrixToUpTriangle(Indexes, Tmp, ref Tmp_PC, 0);
      return GetDeterminant(Indexes, Tmp, Tmp_PC);
    }

    public static double GetDeterminant(int[] Indexes, double[,] Matrix, int PermutationCount)
    {
      // Odd parity flips the sign: with 3 swaps and a pivot product of 6, the result is -6.
      if ((PermutationCount & 0x1) != 0)
        return MultipleMainDiagonalElements(Matrix, Indexes) * -1;
      else
        return MultipleMainDiagonalElements(Matrix, Indexes);
    }

    public static Nemerle.Builtins.Tuple<double[], double> Gauss(int[] Indexes, double[,] Matrix, bool getDet, bool TriangleMatrix, bool SaveMatrix, int PermutationCount)
    {
      // With SaveMatrix false, elimination overwrites the caller's matrix and index array.
      double[,] M = SaveMatrix ? MatrixCopy(Matrix) : Matrix;
      int[] I = SaveMatrix ? MatrixCopy(Indexes) : Indexes;
      int L1 = M.GetLength(0);
      int L2 = M.GetLength(1);
      int p_count = PermutationCount;
      if (!TriangleMatrix) MatrixToUpTriangle(I, M, ref p_count, 0);
      double d = !getDet ? 0.0 : GetDeterminant(I, M, p_count);
      double[] X = new double[L1];
      for (int i = 0; i < L1; ++i)
        X[i] = 0.0;
      // Back substitution from the last row upward, so every X[k] with k > i is already known.
      for (int i = L1 - 1; i >= 0; --i)
      {
        int ind = I[i];
        double FreeCoef = M[ind, L2 - 1];
        double LastCoef = M[ind, i];
        double SumLeft = 0.0;
        for (int k = i + 1; k < L1; ++k)
          SumLeft += M[ind, k] * X[k];
        // For the row 2x + 3y = 8 with y = 2 already known: (8 - 6) / 2 gives x = 1. A zero pivot
        // gives an infinite or NaN result, with no exception.
        X[i] = (FreeCoef - SumLeft) / LastCoef;
      }
      return new Nemerle.Builtins.Tuple<double[], double>(X, d);
    }

    public static Nemerle.Builtins.Tuple<double[], double> Gauss(double[,] Matrix, bool getDet)
    {
      return Gauss(CreateIndexArray(Matrix.GetLength(0)), Matrix, getDet, false, true, 0);
    }

    public static double[] Gauss(double[,] Matrix)
    {
      return Gauss(CreateIndexArray(Matrix.GetLength(0)), MatrixCopy(Matrix), false, false, true, 0).Field0;
    }

    /// <summary>
    /// Subtracts a multiple of logical row i from logical row j to zero column i. The loop runs
    /// through the free-term column as well.
    /// </summary>
    private static void SubLine(int[] I, double[,] M, int L2, int i, int j)
    {
      int row1 = I[i];
      int row2 = I[j];
      // With row i = [2, 4, 6] and row j = [1, 5, 7]: k = 0.5, and row j becomes [0, 3, 4].
      double k = M[row2, i] / M[row1, i];
      // The entry is set to exactly zero rather than computed, which avoids rounding residue below
      // the diagonal.
      M[row2, i] = 0;
      for (int l = i + 1; l < L2; ++l)
      {
        M[row2, l] = M[row2, l] - M[row1, l] * k;
      }
    }
  }
}
