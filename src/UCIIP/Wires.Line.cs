using System.Collections.Generic;
using System.Drawing;

namespace UCIIP
{
	public partial class Wires
	{
		//- Calcule une ligne : du port de sortie jusqu'au bord du tableau -
		// Line idx (0 or 1) runs from its start point (through the button point on the left side)
		// across to its own column, down or up to its end height, then across to the right edge.
		public void UpdateLine(int idx)
		{
			Point start = idx == 0 ? this.startPos1 : this.startPos2;
			Point btn = idx == 0 ? this.btnPos1 : this.btnPos2;
			bool leftSide = idx == 0 ? this.leftSide1 : this.leftSide2;
			int end = (idx == 0 ? this.endVPos1 : this.endVPos2) - this.Location.Y;
			if (end + 4 > this.Height)
				this.Height = end + 4;
			int column = this.Width / 2 - 8 * idx;

			List<Point> line = new List<Point>();
			if (leftSide)
			{
				line.Add(btn);
				line.Add(new Point(btn.X - 24, btn.Y));
			}
			line.Add(start);
			line.Add(new Point(column, start.Y));
			line.Add(new Point(column, end));
			line.Add(new Point(this.Width - 1, end));
			if (idx == 0)
				this.line1 = line.ToArray();
			else
				this.line2 = line.ToArray();
		}
	}
}
