/*
 * Draws up to two thick, semi-transparent polylines as a see-through overlay. SetStartPoint gives
 * each output index a start point in this control's space, widening the control leftwards when
 * needed. SetEndPoints takes vertical targets from neighbouring controls and repaints only when
 * they change. Update rebuilds the lines through UpdateLine, then invalidates the parent and this
 * control. Clear hides the overlay and resets its modes until the next Update.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace UCIIP
{
	public partial class Wires : System.Windows.Forms.UserControl
	{
		protected Point startPos1;
		protected Point startPos2;
		protected Point btnPos1;
		protected Point btnPos2;
		protected int endVPos1;
		protected int endVPos2;
		protected bool leftSide1;
		protected bool leftSide2;
		protected bool singleMode;
		protected bool sharedMode;
		protected Point[] line1;
		protected Point[] line2;
		protected int tableXPos;

		private System.ComponentModel.Container components = null;
		protected Pen myPen = null;


		public Wires()
		{
			// Cet appel est requis par le concepteur.
			InitializeComponent();

			// Opaque here, together with the extended-style bit set in CreateParams, keeps the
			// default background from being painted, so what lies beneath shows through.
			base.SetStyle(ControlStyles.Opaque, true);
			this.TabStop = false;
			this.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;
			tableXPos = 500;
		}
	
		// Specify start point line (in wire element space)
		public void SetStartPoint(Point p, int outIdx, bool leftSide)
		{
			// Outputs 0 and 2 both feed wire 1. Output 2 also switches to single mode, and output
			// 1 feeds wire 2.
			bool flag = outIdx == 0 || outIdx == 2;
			if (leftSide)
			{
				// The left side moves the point 24 left and 12 down, so (100,50) becomes (76,62).
				// The right side moves it 24 right and 12 down.
				p += new Size(0, 12);
				p -= new Size(24, 0);
			}
			else
			{
				p += new Size(24, 12);
			}


			Point location = this.Location;
			Size size = this.Size;
			// The control only grows leftwards, keeping its right edge. With Location.X at 80 and
			// p.X at 76, the width grows by 4 and X becomes 76.
			if (p.X != location.X)
			{
				int widening = location.X - p.X;
				if (widening > 0)
				{
					size.Width += widening;
					location.X = p.X;
				}
			}
			this.Location = location;
			this.Size = size;
			// The point is converted to control-local coordinates only after the control has been
			// moved.
			p.X -= this.Location.X;
			p.Y -= this.Location.Y;

			if (flag)
			{
				this.startPos1 = p;
				this.leftSide1 = leftSide;
			}
			if (outIdx == 1)
			{
				this.startPos2 = p;
				this.leftSide2 = leftSide;
			}
			else if (outIdx == 2)
			{
				this.singleMode = true;
			}

			if (leftSide)
			{
				// On the left side, wire 1 starts 24 above the point and wire 2 starts 48 below
				// it. Each button point sits 24 to the right.
				if ((outIdx == 0) || (outIdx == 2))
				{
					Point point = p - new Size(0, 24);
					this.startPos1 = point;
					Point point2 = p + new Size(24, 0);
					this.btnPos1 = point2;
				}
				if (outIdx == 1)
				{
					{
						Point point3 = p + new Size(0, 0x30);
						this.startPos2 = point3;
						Point point4 = p + new Size(0x18, 0);
						this.btnPos2 = point4;
					}
				}
			}
		}
		public void SetStartPoint(Point p, int outIdx)
		{
			SetStartPoint(p, outIdx, false);
		}

		// Spécifie le point d'arrivée (de départ donc pour un wire horizontal)
		// dans l'intervalle courant du panel transparent.
		public void SetEndPoints(ControlPos ctr1, ControlPos ctr2, bool forceUpdate)
		{
			// In shared, non-single mode, both ends go to ctr1 at 1/5 and 4/5 of its height, so Y
			// 100 with height 50 gives 110 and 140. Otherwise end 1 is capped 20 above wire 2's
			// start so the two wires stay apart.
			int end1;
			int end2;
			bool flag = false;
			if (this.sharedMode && !this.singleMode)
			{
				end1 = ctr1.Location.Y + (ctr1.Size.Height / 5);
				end2 = ctr1.Location.Y + ((ctr1.Size.Height * 4) / 5);
			}
			else
			{
				end1 = ctr1.Location.Y + (ctr1.Size.Height / 2);
				if (!this.singleMode)
				{
					end1 = Math.Min(end1, this.startPos2.Y - 20);
				}
				end2 = ctr2.Location.Y + (ctr2.Size.Height / 2);
			}
			if (end1 != this.endVPos1)
			{
				this.endVPos1 = end1;
				flag = true;
			}
			if (end2 != this.endVPos2)
			{
				this.endVPos2 = end2;
				// A change to end 2 triggers a redraw only when the second wire is drawn.
				flag |= !this.singleMode;
			}
			if (flag || forceUpdate)
			{
				this.Update();
			}
		}

		//- Spécifie le mode de sortie d'un port (ex dédié ou non) -
		public void SetSharedMode(bool set)
		{
			sharedMode = set;
		}

		//- Efface les lignes -

		public void Clear()
		{
			this.line1 = null;
			this.line2 = null;
			this.singleMode = false;
			this.sharedMode = false;

			Point loc = this.Location;
			Size size = this.Size;

			// Clear shrinks the control to width 100 ending at tableXPos, and it stays hidden
			// until the next Update.
			size.Width = 100;
			loc.X = this.tableXPos - 100;

			this.Visible = false;

			this.Size = size;
			this.Location = loc;
		}

		//- Calcule de la ligne courante -
		public new void Update()
		{
			this.UpdateLine(0);
			if (!this.singleMode)
			{
				this.UpdateLine(1);
			}
			this.Visible = true;

			if (this.Parent != null)
			{
				// Without a region of its own the whole parent is repainted (Mono refuses a null region).
				this.Parent.Invalidate();

				this.Invalidate();
			}
		}

		//- Ménage après usage -
		private void DisposeComponents()
		{
			if (this.components != null)
			{
				((IDisposable)(this.components)).Dispose();
			}
		}

		//- Dessine les lignes courantes -
		protected override void OnPaint(PaintEventArgs e)
		{
			// The 7-pixel pen with alpha 0xA0 is created on the first paint and released in
			// Dispose.
			if (myPen == null)
			{
				Color color_other = Color.FromArgb(0xA0, 10, 130, 220);
				myPen = new Pen(color_other, 7f);
			}

			Point[] array = this.line1;
			if (array != null)
			{
				e.Graphics.DrawLines(myPen, array);
			}

			array = this.line2;
			if (array != null)
			{
				e.Graphics.DrawLines(myPen, array);
			}
		}

		protected override void Dispose(bool disposing)
		{

			if (disposing)
			{
				try
				{
					this.DisposeComponents();
					if (myPen != null) myPen.Dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		//- Champ obligatoire générateur de code -
		#pragma warning disable 414, 219
		void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Wires
			// 
			this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.Location = new System.Drawing.Point(250, 35);
			this.Name = "Wires";
			this.Size = new System.Drawing.Size(250, 500);
			this.ResumeLayout(false);

		}
		#pragma warning restore 414, 219

		//- Avoir des controls transparents sous Windows.forms -
		//-------------------------------------------------------
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// 0x20 is WS_EX_TRANSPARENT, so windows beneath paint first and stay visible under
				// the wires.
				cp.ExStyle |= 0x20;
				return cp;
			}
		}
	}
}
