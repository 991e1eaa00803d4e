using System;
using System.IO;
using System.Reflection;
using BarsCalculator;
using CalcProcessor;
using XmlIOsystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class PartTests
    {
        [Fact]
        public void PartChecksPrintOnlySuccess()
        {
            var output = new StringWriter();
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            Console.SetOut(output);
            Console.SetIn(new StringReader("\n"));
            try
            {
                Assembly.Load("part").EntryPoint.Invoke(null, null);
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            string text = output.ToString();
            Assert.DoesNotContain("FAILED", text);
            Assert.Contains("success RK/Adams", text);
            Assert.Contains("Success bound task", text);
        }

        [Fact]
        public void BoundTaskRefusesMismatchedSizes()
        {
            double[][,] X = { new double[3, 5], new double[3, 5], new double[3, 5] };
            Assert.Throws<ArgumentException>(() => BoundTask.GetBoundTaskSolve(new double[3], X));
            Assert.Throws<ArgumentException>(() =>
                BoundTask.CalcBoundariesTaskCoefficientsFromCauchyTasks(new double[2, 2], new double[2, 2], new double[2], new[] { X[0], X[1] }));
        }

        /// <summary>
        /// y' = y + x, and y' = y for the basis problem.
        /// </summary>
        class SingleEquation : Nemerle.Builtins.Function<bool, int, int, int, double, double[], double[]>
        {
            public override double[] apply(bool basis, int p, int i, int s, double x, double[] y)
            {
                return new[] { basis ? y[0] : y[0] + x };
            }
        }

        [Fact]
        public void BoundTaskSolvesASingleEquation()
        {
            double[][,] X = BoundTask.PrepareCauchy(0, 1, 1, 65, new SingleEquation());
            double[,] y = BoundTask.GetBoundTaskSolve(
                BoundTask.CalcBoundariesTaskCoefficientsFromCauchyTasks(new double[,] { { 1 } }, new double[,] { { 0 } }, new double[] { 1 }, X), X);
            Assert.Equal(2 * Math.E - 2, y[1, 64], 7);
        }

        [Fact]
        public void GaussRefusesMoreRowsThanColumns()
        {
            Assert.Throws<ArgumentException>(() => MGauss.Gauss(new double[3, 2]));
        }

        [Fact]
        public void VinVectorCrossProductAndNames()
        {
            VinVector z = new VinVector(1, 0, 0)[new VinVector(0, 1, 0)];
            Assert.Equal(new[] { 0.0, 0.0, 1.0 }, new[] { z[0], z[1], z[2] });
            VinVector c = new VinVector(1, 2, 3)[new VinVector(4, 5, 6)];
            Assert.Equal(new[] { -3.0, 6.0, -3.0 }, new[] { c["X"], c["Y"], c["Z"] });
            Assert.Throws<ArgumentException>(() => c["x"]);
        }

        [Fact]
        public void VectorsRefuseTwoParts()
        {
            Assert.Throws<ArgumentException>(() => new Vector3d("1; 2"));
            Assert.Throws<ArgumentException>(() => new Vector3i("1; 2"));
            Assert.Equal(2.5, new Vector3d("1; 2.5; 3")[1]);
        }
    }
}
