using System;
using System.Drawing;

namespace LorsaLia
{
	public class DrawingUtils
	{
		/// <summary>
		/// The point moved to the nearest corner of a grid of square cells.
		/// </summary>
		public static PointF grid(PointF p, float cell)
		{
			return new PointF((float)Math.Round(p.X / cell) * cell, (float)Math.Round(p.Y / cell) * cell);
		}
	}
}
