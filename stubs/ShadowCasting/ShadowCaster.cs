// Stand-in for the outside library SilverlightShadowCasting, which no registry serves: a small
// recursive shadowcasting field of view over the eight octants around the origin, written for
// this project from its callers.
using System;
using System.Collections.Generic;

namespace SilverlightShadowCasting
{
	public static class ShadowCaster
	{
		// Each row maps an octant's (column, row) offsets onto the board: x = c*xx + r*xy, y = c*yx + r*yy.
		static readonly int[][] octants =
		{
			new[] { 1, 0, 0, 1 }, new[] { 0, 1, 1, 0 }, new[] { 0, -1, 1, 0 }, new[] { -1, 0, 0, 1 },
			new[] { -1, 0, 0, -1 }, new[] { 0, -1, -1, 0 }, new[] { 0, 1, -1, 0 }, new[] { 1, 0, 0, -1 },
		};

		/// <summary>
		/// Calls setFoV once for every cell within radius (Euclidean) that can be seen from (x, y),
		/// the origin included. Opaque cells are seen but hide what lies behind them; no cell behind
		/// one, nor beyond the radius, is ever passed to isOpaque or setFoV.
		/// </summary>
		public static void ComputeFieldOfViewWithShadowCasting(int x, int y, int radius, Func<int, int, bool> isOpaque, Action<int, int> setFoV)
		{
			HashSet<long> seen = new HashSet<long>();
			Action<int, int> light = (lx, ly) =>
			{
				if (seen.Add(((long)lx << 32) | (uint)ly))
					setFoV(lx, ly);
			};
			light(x, y);
			foreach (int[] o in octants)
				Scan(x, y, radius, 1, 1.0, 0.0, o, isOpaque, light);
		}

		// Scans one octant row by row, from row outwards, between the slopes high and low
		// (column / row, 1 on the diagonal, 0 on the axis); an opaque cell narrows later rows.
		static void Scan(int x, int y, int radius, int row, double high, double low, int[] o, Func<int, int, bool> isOpaque, Action<int, int> light)
		{
			if (high < low)
				return;
			for (int r = row; r <= radius; r++)
			{
				bool blocked = false;
				double nextHigh = high;
				for (int c = r; c >= 0; c--)
				{
					double cellHigh = (c + 0.5) / (r - 0.5);
					double cellLow = (c - 0.5) / (r + 0.5);
					if (cellLow > high)
						continue;
					if (cellHigh < low)
						break;
					// Cells beyond the radius are neither looked at nor lit; what lies past them is
					// beyond it too.
					if (c * c + r * r > radius * radius)
					{
						if (blocked)
						{
							blocked = false;
							high = nextHigh;
						}
						continue;
					}
					int cx = x + c * o[0] + r * o[1];
					int cy = y + c * o[2] + r * o[3];
					light(cx, cy);
					bool opaque = isOpaque(cx, cy);
					if (blocked)
					{
						if (opaque)
							nextHigh = cellLow;
						else
						{
							blocked = false;
							high = nextHigh;
						}
					}
					else if (opaque)
					{
						blocked = true;
						Scan(x, y, radius, r + 1, high, cellHigh, o, isOpaque, light);
						nextHigh = cellLow;
					}
				}
				if (blocked)
					return;
			}
		}
	}
}
