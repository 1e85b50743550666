/*
 * Provides a dialog that edits a device's DAC attenuation and optional power threshold through two
 * NumericUpDown controls and shows their sum. Construction copies each DataRange's bounds, step
 * and value into its control and wires the handlers. The sum adds the power value only while the
 * checkbox is ticked. Apply writes the values back to the device's ranges and closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UCIIP
{

public class Agc : System.Windows.Forms.Form
{
	private System.Windows.Forms.Label m_atten_label;
	private System.Windows.Forms.Label m_power_label;
	private System.Windows.Forms.NumericUpDown m_atten;
	private System.Windows.Forms.NumericUpDown m_power;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Label m_sum;
	private System.Windows.Forms.Button button1;
	private System.Windows.Forms.CheckBox m_power_enable;

	private System.ComponentModel.Container components;

	private CDevice m_dev;

	public Agc(CDevice device)
	{
		m_dev = device;
		bool valid = false;

		// If setup throws, the partly built form is disposed before the exception propagates.
		try
		{
			InitializeComponent();
			Constructor();
			valid = true;
		}
		finally
		{
			if(!valid)
			{
				base.Dispose( true );
			}
		}
	}

	private void ReleaseComponents()
	{
		Destructor();

		if (components != null) 
		{
			((IDisposable)components).Dispose();
		}
	}

	private void InitializeComponent()
	{
		this.m_atten_label = new System.Windows.Forms.Label();
		this.m_power_label = new System.Windows.Forms.Label();
		this.m_atten = new System.Windows.Forms.NumericUpDown();
		this.m_power = new System.Windows.Forms.NumericUpDown();
		this.label3 = new System.Windows.Forms.Label();
		this.m_sum = new System.Windows.Forms.Label();
		this.button1 = new System.Windows.Forms.Button();
		this.m_power_enable = new System.Windows.Forms.CheckBox();
		((System.ComponentModel.ISupportInitialize)(this.m_atten)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.m_power)).BeginInit();
		this.SuspendLayout();
		// 
		// m_atten_label
		// 
		this.m_atten_label.AutoSize = true;
		this.m_atten_label.Location = new System.Drawing.Point(23, 45);
		this.m_atten_label.Name = "m_atten_label";
		this.m_atten_label.Size = new System.Drawing.Size(89, 13);
		this.m_atten_label.TabIndex = 0;
		this.m_atten_label.Text = "DAC Attenuation:";
		// 
		// m_power_label
		// 
		this.m_power_label.AutoSize = true;
		this.m_power_label.Enabled = false;
		this.m_power_label.Location = new System.Drawing.Point(23, 19);
		this.m_power_label.Name = "m_power_label";
		this.m_power_label.Size = new System.Drawing.Size(64, 13);
		this.m_power_label.TabIndex = 1;
		this.m_power_label.Text = "Digital Gain:";
		// 
		// m_atten
		// 
		this.m_atten.Location = new System.Drawing.Point(123, 43);
		this.m_atten.Name = "m_atten";
		this.m_atten.ReadOnly = true;
		this.m_atten.Size = new System.Drawing.Size(70, 20);
		this.m_atten.TabIndex = 2;
		// 
		// m_power
		// 
		this.m_power.Enabled = false;
		this.m_power.Location = new System.Drawing.Point(123, 17);
		this.m_power.Name = "m_power";
		this.m_power.ReadOnly = true;
		this.m_power.Size = new System.Drawing.Size(70, 20);
		this.m_power.TabIndex = 3;
		// 
		// label3
		// 
		this.label3.AutoSize = true;
		this.label3.Location = new System.Drawing.Point(120, 66);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(73, 13);
		this.label3.TabIndex = 4;
		this.label3.Text = "----------------------";
		// 
		// m_sum
		// 
		this.m_sum.AutoSize = true;
		this.m_sum.Location = new System.Drawing.Point(120, 79);
		this.m_sum.Name = "m_sum";
		this.m_sum.Size = new System.Drawing.Size(35, 13);
		this.m_sum.TabIndex = 5;
		this.m_sum.Text = "label4";
		// 
		// button1
		// 
		this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.button1.Location = new System.Drawing.Point(227, 102);
		this.button1.Name = "button1";
		this.button1.Size = new System.Drawing.Size(75, 23);
		this.button1.TabIndex = 6;
		this.button1.Text = "Apply";
		this.button1.UseVisualStyleBackColor = true;
		// 
		// m_power_enable
		// 
		this.m_power_enable.AutoSize = true;
		this.m_power_enable.Location = new System.Drawing.Point(199, 18);
		this.m_power_enable.Name = "m_power_enable";
		this.m_power_enable.Size = new System.Drawing.Size(104, 17);
		this.m_power_enable.TabIndex = 7;
		this.m_power_enable.Text = "Feature Enabled";
		this.m_power_enable.UseVisualStyleBackColor = true;
		// 
		// Agc
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(314, 137);
		this.Controls.Add(this.m_power_enable);
		this.Controls.Add(this.button1);
		this.Controls.Add(this.m_sum);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.m_power);
		this.Controls.Add(this.m_atten);
		this.Controls.Add(this.m_power_label);
		this.Controls.Add(this.m_atten_label);
		this.MaximizeBox = false;
		this.MaximumSize = new System.Drawing.Size(330, 175);
		this.MinimizeBox = false;
		this.MinimumSize = new System.Drawing.Size(330, 175);
		this.Name = "Agc";
		this.ShowIcon = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Digital Gain Settings";
		((System.ComponentModel.ISupportInitialize)(this.m_atten)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.m_power)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();

	}

	private void Constructor()
	{
		m_power_enable.CheckedChanged += new EventHandler(onCheckedChanged);
		button1.Click += new EventHandler(onClick);

		setNumericUpDown(m_atten, m_dev.DacAttenuation);
		setNumericUpDown(m_power, m_dev.PowerThreshold);
		m_atten.ValueChanged += new EventHandler(onValueChanged);
		m_power.ValueChanged += new EventHandler(onValueChanged);

		// The checkbox is usable only when the device has a power threshold. Checking it fires
		// onCheckedChanged, which enables the power controls.
		m_power_enable.Enabled = m_dev.PowerThreshold!=null ? true : false;
		m_power_enable.Checked = m_dev.PowerThreshold!=null && m_dev.PowerThreshold.Enabled ? true : false;
		// The sum label is filled once explicitly, because ValueChanged does not fire during
		// setup.
		onValueChanged(null, null);
	}

	private void Destructor()
	{
	}

	/// <summary>
	/// A null range leaves the control at its defaults. Bounds are ordered, so Min 0 and Max -20
	/// become -20 to 0. Data outside the bounds makes the Value setter throw.
	/// </summary>
	private void setNumericUpDown(NumericUpDown nud, DataRange dr)
	{
		if(dr!=null) {
			decimal min = dr.Min, max = dr.Max;
			nud.Minimum = min<max ? min : max;
			nud.Maximum = min<max ? max : min;
			nud.Value = dr.Data;
			nud.Increment = dr.Increment;
			nud.DecimalPlaces = dr.DecimalPlaces;
		}
	}

	private void onValueChanged(object sender, System.EventArgs e)
	{
		decimal sum = m_atten.Value;
		if(m_power_enable.Checked) {
			sum += m_power.Value;
		}
		// For example, attenuation -10 and power 3 with the box checked show "-7 dBm".
		m_sum.Text = sum + " dBm";
	}

	private void onClick(object sender, System.EventArgs e)
	{
		DataRange dr;
		if((dr=m_dev.DacAttenuation)!=null) {
			dr.Data = m_atten.Value;
		}
		// The power value is stored even when the feature is unchecked, and only Enabled records
		// the checkbox.
		if((dr=m_dev.PowerThreshold)!=null) {
			dr.Enabled = m_power_enable.Checked;
			dr.Data = m_power.Value;
		}
		Close();
	}

	private void onCheckedChanged(object sender, System.EventArgs e)
	{
		m_power_label.Enabled = m_power_enable.Checked;
		m_power.Enabled = m_power_enable.Checked;
		onValueChanged(null, null);
	}

	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing )
	{
		try
		{
			// Components are released only on an explicit dispose, not from a finalizer.
			if (disposing)
			{
				this.ReleaseComponents();
			}
		}
		finally
		{
			base.Dispose( disposing );
		}
	}
}

}
