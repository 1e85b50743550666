/*
 * Shows satellite input captions over stretched bracket images. setInputMode chooses a layout from
 * a mode byte and an LNB flag, or hides the control. setPosition then fits the captions and
 * brackets into a band from a left offset and a width. It picks the single-field or two-field
 * arrangement from quattroLabel's current visibility, so it follows whichever mode was last
 * applied.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace UCIIP
{
	/// <summary>
	/// Summary description for SatInputCtrl.
	/// </summary>
	public partial class SatInputCtrl : UserControl
	{
		/// <summary>
		/// Hold the last arguments passed to setPosition.
		/// </summary>
		private uint m_leftOffset, m_inputsWith;
		private System.Windows.Forms.Label quattroLabel;
		private System.Windows.Forms.Label wideLabelB;
		private System.Windows.Forms.Label wideLabelA;
		private System.Windows.Forms.PictureBox pictureBoxQ;
		private System.Windows.Forms.PictureBox pictureBoxB;
		private System.Windows.Forms.PictureBox pictureBoxA;
		private System.ComponentModel.Container components;
	
		#region Form functions
		//
		public SatInputCtrl(CResource resource)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

            //================================================================
            pictureBoxA.Image = resource.get(CResource.ICON.BRACKET);
            // All three boxes get the same bracket image, assigned after InitializeComponent
            // because the designer code sets none.
            pictureBoxB.Image = resource.get(CResource.ICON.BRACKET);
            pictureBoxQ.Image = resource.get(CResource.ICON.BRACKET);
         }
		#endregion
        //
        #region Designer generated code
/// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SatInputCtrl));
            System.Drawing.Size size1 = new System.Drawing.Size(110, 40);
            System.Drawing.Size size2 = new System.Drawing.Size(90, 15);
            System.Drawing.Size size3 = new System.Drawing.Size(90, 15);
            System.Drawing.Size size4 = new System.Drawing.Size(202, 25);
            System.Drawing.Size size5 = new System.Drawing.Size(217, 20);
            System.Drawing.Size size6 = new System.Drawing.Size(400, 55);
            System.Drawing.Point point1 = new System.Drawing.Point(112, 3);
            System.Drawing.Point point2 = new System.Drawing.Point(0, 3);
            System.Drawing.Point point3 = new System.Drawing.Point(125, 43);
            System.Drawing.Point point4 = new System.Drawing.Point(13, 43);
            System.Drawing.Point point5 = new System.Drawing.Point(13, 32);
            System.Drawing.Point point6 = new System.Drawing.Point(6, 9);
            System.Drawing.Point point7 = new System.Drawing.Point(5, 0);
            this.quattroLabel = new System.Windows.Forms.Label();
            this.wideLabelB = new System.Windows.Forms.Label();
            this.wideLabelA = new System.Windows.Forms.Label();
            this.pictureBoxQ = new System.Windows.Forms.PictureBox();
            this.pictureBoxB = new System.Windows.Forms.PictureBox();
            this.pictureBoxA = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxQ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxA)).BeginInit();
            this.SuspendLayout();
            // 
            // quattroLabel
            // 
            this.quattroLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.quattroLabel.Location = point6;
            this.quattroLabel.Name = "quattroLabel";
            this.quattroLabel.Size = size5;
            this.quattroLabel.TabIndex = 5;
            this.quattroLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // wideLabelB
            // 
            this.wideLabelB.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wideLabelB.Location = point1;
            this.wideLabelB.Name = "wideLabelB";
            this.wideLabelB.Size = size1;
            this.wideLabelB.TabIndex = 4;
            this.wideLabelB.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // wideLabelA
            // 
            this.wideLabelA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wideLabelA.Location = point2;
            this.wideLabelA.Name = "wideLabelA";
            this.wideLabelA.Size = size1;
            this.wideLabelA.TabIndex = 3;
            this.wideLabelA.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBoxQ
            // 
            this.pictureBoxQ.Location = point5;
            this.pictureBoxQ.Name = "pictureBoxQ";
            this.pictureBoxQ.Size = size4;
            this.pictureBoxQ.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxQ.TabIndex = 2;
            this.pictureBoxQ.TabStop = false;
            // 
            // pictureBoxB
            // 
            this.pictureBoxB.Location = point3;
            this.pictureBoxB.Name = "pictureBoxB";
            this.pictureBoxB.Size = size3;
            this.pictureBoxB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxB.TabIndex = 1;
            this.pictureBoxB.TabStop = false;
            // 
            // pictureBoxA
            // 
            this.pictureBoxA.Location = point4;
            this.pictureBoxA.Name = "pictureBoxA";
            this.pictureBoxA.Size = size2;
            this.pictureBoxA.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxA.TabIndex = 0;
            this.pictureBoxA.TabStop = false;
            // 
            // SatInputCtrl
            // 
            this.Controls.Add(this.quattroLabel);
            this.Controls.Add(this.wideLabelB);
            this.Controls.Add(this.wideLabelA);
            this.Controls.Add(this.pictureBoxQ);
            this.Controls.Add(this.pictureBoxB);
            this.Controls.Add(this.pictureBoxA);
            this.Location = point7;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SatInputCtrl";
            this.Size = size6;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxQ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxA)).EndInit();
            this.ResumeLayout(false);
        }
#endregion
	#region Support functions
	//
	public void setPosition(uint leftOffset, uint inputsWith)
	{
		// remember last size
		m_leftOffset = leftOffset;
		m_inputsWith = inputsWith;
        //
        // arrange tuning request fields
		if (quattroLabel.Visible == true)
		{
			quattroLabel.Location = new Point((int)leftOffset, 0);
			quattroLabel.Size = new Size((int)inputsWith, 40);
			pictureBoxQ.Location = new Point((int)leftOffset, 40);
			pictureBoxQ.Size = new Size((int)inputsWith, 15);
		}
		else 
		{
            // aWith is the gap between the two halves and w1 is each bracket's width. For
            // leftOffset 10 and width 240: aWith 20, r 10, w1 110 and left2 140, so brackets cover
            // 10–120 and 140–250.
            uint aWith = inputsWith / 12;
            uint r = aWith >> 1;
            uint w1 = (inputsWith >> 1) - r;
			uint left2 = leftOffset + w1 + aWith;
			uint roffs = leftOffset;
			// For width 120 and offset 20: aWith 5, roffs 12, width 136 and w2 66. The labels then
			// start 8 pixels further left and run wider than the brackets (12–78 and 83–149),
			// while the brackets keep w1 55.
			if (inputsWith < 180) 
			{	// reduce (B) field witdh nominally for overlapping fields
				aWith = r;
				roffs = leftOffset - 8;
				inputsWith += 16;	// and reduce left side by 8 pixels
			}
			// Labels use w2, which differs from w1 only when the narrow branch has changed aWith
			// and inputsWith.
			uint w2 = (inputsWith >> 1) - (aWith >> 1);
			wideLabelA.Location = new Point((int)roffs, 0);
			wideLabelA.Size = new Size((int)w2, 40);
			pictureBoxA.Location = new Point((int)leftOffset, 40);
			pictureBoxA.Size = new Size((int)w1, 15);
            //
			wideLabelB.Location = new Point((int)(w2 + roffs + aWith), 0);
			wideLabelB.Size = new Size((int)w2, 40);
			pictureBoxB.Location = new Point((int)left2, 40);
			pictureBoxB.Size = new Size((int)w1, 15);
        }
    }

    public void setInputMode(byte mode, bool lnb)
    {
        if (lnb)
        {
            // With an LNB, only modes 0x10 through 0x40 inclusive are shown, and any other mode
            // hides the control.
            if ((mode >= 0x10) && (mode <= 0x40))
            {
                setSingleLnb(mode);
            }
            else
            {
                Visible = false;
            }
        }
        else if ((mode & 7) != 0)
        {
            // Any mode with one of the low three bits set is routed here; 0x50 and 0x60 have those
            // bits clear, so the next test never overlaps this one.
            setQuattro(mode);
        }
        else if (mode == 0x50 || mode == 0x60)
        {
            setWideband(mode);
        }
        else
        {
            Visible = false;
        }
    }

    /// <summary>
    /// helper for setInputMode
    /// </summary>
    private void setWideband(byte mode)
    {
        // The wideband layout shows only the paired captions and brackets, which also makes
        // setPosition take its two-field branch.
        pictureBoxQ.Visible = false;
        quattroLabel.Visible = false;
        wideLabelA.Visible = true;
        wideLabelB.Visible = true;
        pictureBoxA.Visible = true;
        pictureBoxB.Visible = true;

        // Only 0x50 and 0x60 reach this method from setInputMode, so the else branch handles 0x60.
        if (mode == 0x50)
        {
            wideLabelA.Text = "Wideband LNB\r\n(Satellite A)";
            wideLabelB.Text = "Wideband LNB\r\n(Satellite B)";
        }
        else
        {
            wideLabelA.Text = "Wideband LNB\r\n(Satellite C)";
            wideLabelB.Text = "Wideband LNB\r\n(Satellite D)";
        }
        Visible = true;
    }
    //
	#endregion
    //
    #region Cleanup functions

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    // Base disposal runs in finally so it still happens if disposing the
                    // components throws.
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path the components container is not touched.
                base.Dispose(false);
            }
        }
        //
        private void DisposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }
        #endregion
    }
}
