/*
 * Solves a square linear system in place, given as an augmented matrix with one row per unknown
 * and the right-hand sides in the last column, and leaves the solution in that column. A first
 * pass swaps rows so the diagonal entries become nonzero. Elimination then clears everything below
 * the diagonal, and back substitution turns each row into a unit row from the bottom up. A false
 * result means some pivot stayed zero, so there is no unique solution.
 */
using System;

namespace ProgramRelayFBD.PresentationLayer.Calibrating;

internal static class GaussianElimination
{
    public static bool Solve(double[,] M)
    {
        var size = M.GetUpperBound(0) + 1;

        if (M == null || M.Length != size * (size + 1)) {
            throw new ArgumentException(Properties.Resources.String364);
        }

        if (size < 1) {
            throw new ArgumentException(Properties.Resources.String365);
        }

        for (var i = 0; i + 1 < size; i++) {
            if (M[i, i] == 0) {
                var k = i + 1;
                for (; k < size; k++) {
                    if(M[k, i] != 0) {
                        break;
                    }
                }

                if (k < size && M[k, i] != 0){
                    var temp = new double[size + 1];
                    for (var j = 0; j < size + 1; j++)
                    {
                        temp[j] = M[k, j];
                        M[k, j] = M[i, j];
                        M[i, j] = temp[j];
                    }
                }
                else {
                    return false;
                }
            }
        }


        // Rows are eliminated by cross-multiplying rather than dividing, so values grow with each
        // pass. A zero pivot left by elimination is swapped with a lower row that is nonzero there.
        for (var i = 0; i + 1 < size; i++) {
            if (M[i, i] == 0) {
                var r = i + 1;
                while (r < size && M[r, i] == 0) {
                    r++;
                }
                if (r == size) {
                    return false;
                }
                for (var k = 0; k < size + 1; k++) {
                    (M[i, k], M[r, k]) = (M[r, k], M[i, k]);
                }
            }
            for (var j = i + 1; j < size; j++) {
                var p = M[i, i];
                var q = M[j, i];

                for (var k = 0; k < size + 1; k++) {
                    M[j, k] = (M[j, k] * p) - (M[i, k] * q);
                }
            }
        }

        // Example with rows [2,1,5] and [1,3,10]: elimination turns row 1 into [0,5,15], which
        // divides to [0,1,3]. Row 0's right side then becomes 5 − 1·3 = 2, and dividing by 2
        // leaves x = 1, y = 3.
        for (var i = size - 1; i >= 0; i--) {
            var p = M[i, i];
            if (p == 0) {
                return false;
            }

            for (var k = 0; k < size + 1; k++) {
                M[i, k] /= p;
            }
            for (var c = 0; c < i; c++) {
                M[c, size] -= M[c, i] * M[i, size];
                M[c, i] = 0;
            }
        }
        return true;
    }
}
