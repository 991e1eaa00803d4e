using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using XmlIOsystem;
using Xunit;

namespace Tests
{
    public class CalculationTests
    {
        /// <summary>
        /// Loads the model through Файл → Загрузить, looks at every tab as a user does, runs
        /// «Рассчитать», and returns the last solution (six values a node) and the number of passes.
        /// </summary>
        static double[] Calculate(string model, out int passes)
        {
            Ui.WithDataForm((form, main) =>
            {
                if (Directory.Exists("result")) Directory.Delete("result", true);
                Ui.Load(form, model);
                var tabs = (TabControl)form.Controls["EditTabs"];
                for (int i = 0; i < tabs.TabCount; i++) { tabs.SelectedIndex = i; Application.DoEvents(); }
                Ui.Click(form, "Рассчитать");
            });
            passes = Directory.GetFiles("result", "d_*.txt").Length;
            return File.ReadAllText(Path.Combine("result", "ks_" + (passes - 1) + ".txt"))
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        static double LastCriterion(int passes)
        {
            return double.Parse(File.ReadAllText(Path.Combine("result", "d_" + passes + ".txt")), CultureInfo.InvariantCulture);
        }

        [Fact]
        public void TipDisplacementMatchesBeamTheoryAndTheFixedNodeStays()
        {
            int passes;
            double[] u = Calculate(Model.Cantilever("0; 1; 0"), out passes);
            Assert.Equal(1 / (3 * 2e11 * 1e-8), u[7], 9);
            Assert.Equal(1 / (2 * 2e11 * 1e-8), u[11], 9);
            Assert.All(u.Take(6), v => Assert.True(Math.Abs(v) < 1e-20));
        }

        [Fact]
        public void CompressionIteratesToTheLargerDeflectionAndStopsByItself()
        {
            int passes;
            double[] u = Calculate(Model.Cantilever("-1000; 1; 0"), out passes);
            Assert.Equal(-1000 / (2e11 * 1e-4), u[6], 7);
            Assert.Equal(2.0846e-4, u[7], 8);
            Assert.InRange(passes, 3, 11);
            Assert.True(LastCriterion(passes) < 1e-10);
        }

        [Fact]
        public void IterationStopsAfterTwelvePassesWhenItDoesNotSettle()
        {
            int passes;
            Calculate(Model.Cantilever("0; 1e6; 0"), out passes);
            Assert.Equal(12, passes);
            Assert.False(LastCriterion(passes) < 1e-10);
        }

        [Fact]
        public void ANodeHeldAlongOneAxisMovesOnlyAcrossIt()
        {
            int passes;
            double[] u = Calculate(Model.Cantilever(null, tip: Model.Node(2, 1, 0, "1; 1; 0", false, "0; 1; 0")), out passes);
            Assert.Equal(0, u[7], 15);
            Assert.Equal(1 / (2e11 * 1e-4), u[6], 12);
        }

        [Fact]
        public void AUniformLoadBendsTheCantileverAsBeamTheorySays()
        {
            int passes;
            double[] u = Calculate(Model.Cantilever("0; 0; 0", Model.Function(6, "1"), load: "5; 5; 6"), out passes);
            Assert.Equal(1 / (8 * 2e11 * 1e-8), u[8], 12);
            Assert.Equal(-1 / (6 * 2e11 * 1e-8), u[10], 12);
        }

        [Fact]
        public void ANodeHeldAlongTheThirdAxisKeepsItsOtherEquilibrium()
        {
            int passes;
            double[] u = Calculate(Model.Cantilever(null, tip: Model.Node(2, 1, 0, "0; 1; 0", false, "0; 0; 1")), out passes);
            Assert.Equal(1 / (3 * 2e11 * 1e-8), u[7], 9);
            Assert.Equal(0, u[8], 15);
            u = Calculate(Model.Cantilever(null, tip: Model.Node(2, 1, 0, "0; 1; 0", false).Replace("<Огр_поворотов_1>0;0;0", "<Огр_поворотов_1>0;0;1")), out passes);
            Assert.Equal(1 / (12 * 2e11 * 1e-8), u[7], 9);
            Assert.Equal(0, u[11], 15);
        }
    }
}
