/*
 * Builds the programmer view's controls in code, each at a fixed pixel position inside a group box
 * on one panel that fills the view, and keeps them in protected fields so that a derived class can
 * reach and wire them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GUI
{
	/// <summary>
	/// Layout of the programmer view: DiSEqC timings, LNB supply, voltages read back, push button
	/// function and automatic standby. PRIRIRO.CTabProgrammer gives the controls their behaviour.
	/// </summary>
	public class ProgrammerView : UserControl
	{
		protected Panel panel17;
		protected NumericUpDown numericUpDown19;
		protected NumericUpDown numericUpDown15;
		protected NumericUpDown numericUpDown22;
		protected NumericUpDown numericUpDown21;
		protected NumericUpDown numericUpDown20;
		protected Button button14;
		protected Button button15;
		protected Button button19;
		protected Label label57;
		protected Label label58;
		protected Label label59;
		protected Label batVoltageLabel;
		protected RadioButton radioButton14;
		protected RadioButton radioButton15;
		protected RadioButton radioButton16;
		protected RadioButton radioButton17;
		protected RadioButton radioButton18;
		protected RadioButton radioButton19;
		protected RadioButton radioButton20;
		protected Button statusReadBtn;
		protected Button statusApplyBtn;
		protected RadioButton scanSwitchBtn;
		protected RadioButton onTheGoBtn;
		protected GroupBox autoStandbyGroupBox;
		protected NumericUpDown autoStandbyNumericUpDown;

		public ProgrammerView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Places the control in parent's client coordinates, adds it to parent and returns it with
		/// its own type, so one call builds, places and stores a control.
		/// </summary>
		private static T add<T>(Control parent, T control, int x, int y, int width, int height) where T : Control
		{
			control.SetBounds(x, y, width, height);
			parent.Controls.Add(control);
			return control;
		}

		/// <summary>
		/// Rows in each loop lie 30 pixels apart, e.g. the fifth timing sits at y = 25 + 30 × 4 =
		/// 145, and the supply readouts lie 65 pixels apart across.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.panel17 = new Panel { Dock = DockStyle.Fill };

			var timings = add(this.panel17, new GroupBox { Text = "DiSEqC timings" }, 10, 10, 300, 250);
			string[] captions = { "Gap 1 (ms)", "Gap 2 (ms)", "Gap 3 (ms)", "Reply timeout (ms)", "Gap 4 (ms)" };
			this.numericUpDown19 = new NumericUpDown();
			this.numericUpDown15 = new NumericUpDown();
			this.numericUpDown22 = new NumericUpDown();
			this.numericUpDown21 = new NumericUpDown();
			this.numericUpDown20 = new NumericUpDown();
			NumericUpDown[] values = { numericUpDown19, numericUpDown15, numericUpDown22, numericUpDown21, numericUpDown20 };
			for (int i = 0; i < values.Length; i++)
			{
				add(timings, new Label { Text = captions[i] }, 15, 27 + 30 * i, 140, 20);
				add(timings, values[i], 170, 25 + 30 * i, 100, 20);
			}
			this.button14 = add(timings, new Button(), 15, 180, 130, 25);
			this.button15 = add(timings, new Button(), 155, 180, 130, 25);
			this.button19 = add(timings, new Button(), 15, 212, 130, 25);

			var status = add(this.panel17, new GroupBox { Text = "LNB supply" }, 330, 10, 420, 250);
			var voltage = add(status, new GroupBox { Text = "Voltage" }, 10, 20, 130, 105);
			this.radioButton14 = add(voltage, new RadioButton(), 10, 20, 100, 22);
			this.radioButton15 = add(voltage, new RadioButton(), 10, 45, 100, 22);
			this.radioButton16 = add(voltage, new RadioButton(), 10, 70, 100, 22);
			var tone = add(status, new GroupBox { Text = "22 kHz" }, 145, 20, 125, 75);
			this.radioButton17 = add(tone, new RadioButton(), 10, 20, 100, 22);
			this.radioButton18 = add(tone, new RadioButton(), 10, 45, 100, 22);
			var loop = add(status, new GroupBox { Text = "LNB loop" }, 280, 20, 125, 75);
			this.radioButton19 = add(loop, new RadioButton(), 10, 20, 100, 22);
			this.radioButton20 = add(loop, new RadioButton(), 10, 45, 100, 22);
			string[] supplies = { "DC in", "LNB in", "LNB loop", "Battery" };
			this.label57 = new Label();
			this.label58 = new Label();
			this.label59 = new Label();
			this.batVoltageLabel = new Label();
			Label[] voltages = { label57, label58, label59, batVoltageLabel };
			for (int i = 0; i < voltages.Length; i++)
			{
				add(status, new Label { Text = supplies[i] }, 150 + 65 * i, 105, 60, 18);
				add(status, voltages[i], 150 + 65 * i, 125, 60, 18);
			}
			this.statusReadBtn = add(status, new Button(), 10, 212, 130, 25);
			this.statusApplyBtn = add(status, new Button(), 150, 212, 130, 25);

			var button = add(this.panel17, new GroupBox { Text = "Push button" }, 10, 270, 300, 80);
			this.onTheGoBtn = add(button, new RadioButton { Text = "Program on the go" }, 10, 20, 250, 22);
			this.scanSwitchBtn = add(button, new RadioButton { Text = "Scan switch" }, 10, 45, 250, 22);
			this.autoStandbyGroupBox = add(this.panel17, new GroupBox { Text = "Automatic standby (minutes, -1 off)" }, 330, 270, 420, 80);
			this.autoStandbyNumericUpDown = add(this.autoStandbyGroupBox, new NumericUpDown { Minimum = -1, Maximum = 254 }, 10, 30, 100, 20);

			this.Controls.Add(this.panel17);
			this.Dock = DockStyle.Fill;
			this.Name = "ProgrammerView";
			this.ResumeLayout(false);
		}
	}
}
