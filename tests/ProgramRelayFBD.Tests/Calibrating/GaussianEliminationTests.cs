using ProgramRelayFBD.PresentationLayer.Calibrating;
using Xunit;

namespace ProgramRelayFBD.Tests.Calibrating
{
    /// <summary>
    /// Calibration fits its coefficients by solving a linear system: the solution must be exact,
    /// a zero pivot must be swapped away, and a singular system must be refused.
    /// </summary>
    public class GaussianEliminationTests
    {
        [Fact]
        public void Solve_LeavesTheSolutionInTheLastColumn()
        {
            // 2x + y = 5, x - y = 1  =>  x = 2, y = 1
            var m = new double[,] { { 2, 1, 5 }, { 1, -1, 1 } };

            Assert.True(GaussianElimination.Solve(m));
            Assert.Equal(2, m[0, 2], 9);
            Assert.Equal(1, m[1, 2], 9);
        }

        [Fact]
        public void Solve_SwapsAZeroPivotWithALowerRow()
        {
            // y = 3, x + y = 5  =>  x = 2, y = 3
            var m = new double[,] { { 0, 1, 3 }, { 1, 1, 5 } };

            Assert.True(GaussianElimination.Solve(m));
            Assert.Equal(2, m[0, 2], 9);
            Assert.Equal(3, m[1, 2], 9);
        }

        [Fact]
        public void Solve_SwapsAZeroPivotLeftByElimination()
        {
            // x + y + z = 6, x + y + 2z = 9, x + 2y + z = 8  =>  x = 1, y = 2, z = 3
            var m = new double[,] { { 1, 1, 1, 6 }, { 1, 1, 2, 9 }, { 1, 2, 1, 8 } };

            Assert.True(GaussianElimination.Solve(m));
            Assert.Equal(1, m[0, 3], 9);
            Assert.Equal(2, m[1, 3], 9);
            Assert.Equal(3, m[2, 3], 9);
        }

        [Fact]
        public void Solve_RefusesASingularSystem()
        {
            var m = new double[,] { { 1, 2, 3 }, { 2, 4, 6 } };

            Assert.False(GaussianElimination.Solve(m));
        }
    }
}
