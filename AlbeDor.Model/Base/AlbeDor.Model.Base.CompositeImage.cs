/*
 * Holds a width-by-height grid of CompositeColor values that callers write and read one pixel at a
 * time, indexed column first as [x, y].
 */
using System;
using System.Runtime.CompilerServices;
using AlbeDor.CommonEntities.Color;

namespace AlbeDor.Model.Base
{
	public class CompositeImage
	{
		private readonly CompositeColor[,] _colors;

		public int Height { get; }

		public int Width { get; }

		public CompositeImage(int width, int height)
		{
			// Negative sizes clamp to zero, so new CompositeImage(-3, 4) gives an empty 0-by-4
			// grid where any pixel access throws IndexOutOfRangeException.
			Width = Math.Max(0, width);
			Height = Math.Max(0, height);
			_colors = new CompositeColor[Width, Height];
		}

		public void SetPixel(int x, int y, CompositeColor color)
		{
			_colors[x, y] = color;
		}

		public CompositeColor GetPixel(int x, int y)
		{
			return _colors[x, y];
		}
	}
}
