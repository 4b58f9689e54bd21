namespace i2.Notebook.NuGraph.Geometry
{
	/// <summary>
	/// A point in chart units.
	/// </summary>
	public struct Point
	{
		public Point(double x, double y) : this()
		{
			X = x;
			Y = y;
		}

		public double X { get; set; }
		public double Y { get; set; }
	}

	public struct Size
	{
		public Size(double width, double height) : this()
		{
			Width = width;
			Height = height;
		}

		public double Width { get; set; }
		public double Height { get; set; }
	}

	/// <summary>
	/// An axis-aligned box given by its top-left corner and its size.
	/// </summary>
	public struct Rect
	{
		public double X { get; set; }
		public double Y { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }

		public double Left { get { return X; } }
		public double Top { get { return Y; } }
	}
}
