// Stand-in for AForge.NET's AForge.IntPoint: a point with integer coordinates.
namespace AForge
{
	public struct IntPoint
	{
		public int X;
		public int Y;

		public IntPoint(int x, int y)
		{
			X = x;
			Y = y;
		}
	}
}
