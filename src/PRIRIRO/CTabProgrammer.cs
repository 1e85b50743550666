/*
 * Gives a WinForms tab for reading and writing a programmer device's five timing values and its
 * status settings (output voltage, 22 kHz tone, loop, button function, auto-standby). Nothing is
 * sent directly: each action builds a CRequest and raises it through the Request event. The
 * constructor maps designer controls into a Data bundle, labels them, and routes the clicks of
 * five buttons to the single onClick handler. Read requests carry onRequestPerformed as their Done
 * callback. That callback moves onto the panel's UI thread and copies the returned voltages,
 * switch states and timings back into the controls.
 */
using System;
using System.Windows.Forms;

namespace PRIRIRO
{
    public class CTabProgrammer : GUI.ProgrammerView
    {
        /// <summary>
        /// Raised only through OnRequest; the subscriber is what actually performs each request,
        /// and with no subscriber every request is silently dropped.
        /// </summary>
        public event RequestEventHandler Request;

        /// <summary>
        /// Groups the designer's numbered controls under role names so the rest of the class never
        /// refers to the designer names directly.
        /// </summary>
        public class Data
        {
            public Panel panel;
            public Timing timing;
            public Status status;

            public Data()
            {
                timing = new Timing();
                status = new Status();
            }

            public class Timing
            {
                /// <summary>
                /// Five fields whose index order matches Default_Timings and the Timings array sent
                /// in requests; init_timing allows 0 to 65535 at index 3 and 0 to 255 elsewhere.
                /// </summary>
                public NumericUpDown[] value;
                public Button programmer;
                public Button dflt;
                public Button apply;
            }

            public class Status
            {
                public Label DC_in;
                public Label lnb_in;
                public Label lnb_loop;
                public RadioButton V0;
                public RadioButton V13;
                public RadioButton V18;
                public RadioButton tone_on;
                public RadioButton tone_off;
                public RadioButton loop_on;
                public RadioButton loop_off;
            }
        }

        /// <summary>
        /// A new array is built on every get, so a request that stores or modifies it cannot alter
        /// later defaults.
        /// </summary>
        public static uint[] Default_Timings
        {
            get
            {
                return new uint[] { 15, 15, 15, 150, 15 };
            }
        }

        private Data m_data = null;

        public CTabProgrammer()
            : base()
        {
            m_data = new Data();
            #region objectBuilder
            m_data.panel = this.panel17;
            // This array order fixes which field corresponds to which timing index.
            m_data.timing.value = new NumericUpDown[] {
                this.numericUpDown19, 
                this.numericUpDown15, 
                this.numericUpDown22, 
                this.numericUpDown21, 
                this.numericUpDown20
            };
            m_data.timing.programmer = this.button14;
            m_data.timing.dflt = this.button15;
            m_data.timing.apply = this.button19;
            m_data.status.DC_in = this.label57;
            m_data.status.lnb_in = this.label58;
            m_data.status.lnb_loop = this.label59;
            m_data.status.V0 = this.radioButton14;
            m_data.status.V13 = this.radioButton15;
            m_data.status.V18 = this.radioButton16;
            m_data.status.tone_on = this.radioButton17;
            m_data.status.tone_off = this.radioButton18;
            m_data.status.loop_on = this.radioButton19;
            m_data.status.loop_off = this.radioButton20;
            #endregion

            #region initialize
            // Must run after the object builder above, because init_timing reads
            // m_data.timing.value.
            init_timing(Default_Timings);

            this.m_data.timing.programmer.Text = "Programmer's values";
            this.m_data.timing.programmer.Click += onClick;

            this.m_data.timing.dflt.Text = "Default values";
            this.m_data.timing.dflt.Click += onClick;

            this.m_data.timing.apply.Text = "Apply";
            this.m_data.timing.apply.Click += onClick;

            this.statusReadBtn.Text = "Refresh";
            this.statusReadBtn.Click += onClick;

            this.statusApplyBtn.Text = "Apply";
            this.statusApplyBtn.Click += onClick;

            this.m_data.status.DC_in.Text = "";
            this.m_data.status.lnb_in.Text = "";
            this.m_data.status.lnb_loop.Text = "";
            this.m_data.status.V0.Text = "0 V";
            this.m_data.status.V13.Text = "13 V";
            this.m_data.status.V18.Text = "18 V";
            this.m_data.status.tone_on.Text = "On";
            this.m_data.status.tone_off.Text = "Off";
            this.m_data.status.loop_on.Text = "On";
            this.m_data.status.loop_off.Text = "Off";
            #endregion
        }

        /// <summary>
        /// Copying the event to a local keeps the null check and the call on the same delegate,
        /// even if a handler is removed in between.
        /// </summary>
        protected void OnRequest(object sender, CRequest request)
        {
            RequestEventHandler handler = Request;
            if (handler != null)
            {
                handler(sender, request);
            }
        }

        /// <summary>
        /// Only the two buttons that talk to the device follow detection; the default button only
        /// resets local fields and stays enabled.
        /// </summary>
        public void onProgrammerDetection(bool detected)
        {
            this.m_data.timing.programmer.Enabled = detected;
            this.m_data.timing.apply.Enabled = detected;
        }
        public void onTabVisibleChanged(bool visible)
        {
            if (visible)
            {
                // Showing the tab triggers a timing read and a status read by simulating clicks;
                // passing null for the event args is harmless because onClick never reads them.
                onClick(m_data.timing.programmer, null);
                onClick(statusReadBtn, null);
            }

            this.Visible = visible;
            if (visible)
            {
                this.BringToFront();
                m_data.panel.BringToFront();
                this.Invalidate();
            }
        }
        /// <summary>
        /// Raises one composite request holding three parts: write the default timings, write a
        /// status of 13 V with tone and loop off, on-the-go button function and auto-standby -1,
        /// then PROGRAMMER_SEND_FRAME. No Done callback is attached, so the controls are not
        /// refreshed from its result.
        /// </summary>
        public void setDefault()
        {
            CPic.Status status;
            CRequest requestDefaults, requestStatusSetting;

            status = new CPic.Status(CPic.CFG.CFG_SET_13V, false, false);
            status.btnFunction = CPic.BtnFunction.ON_THE_GO;
            // -1 lies inside the -1 to 254 range that onRequestPerformed accepts for display.
            status.autoStandbyMin = -1;

            requestDefaults = new CRequest(CRequest.TYPE.PROGRAMMER_TIMINGS);
            requestDefaults.Timings = Default_Timings;

            requestStatusSetting = new CRequest(CRequest.TYPE.PROGRAMMER_STATUS);
            requestStatusSetting.Status = status;

            OnRequest(this, new CRequest(
                    new CRequest[]{
                    requestDefaults,
                    requestStatusSetting,
                    new CRequest(CRequest.TYPE.PROGRAMMER_SEND_FRAME)
                    }));
        }


        /// <summary>
        /// An array whose length differs from the five fields is ignored without error. Minimum and
        /// Maximum are set before Value so each value is checked against the new range.
        /// NumericUpDown throws ArgumentOutOfRangeException for an out-of-range Value, so 300 at
        /// index 0 (max 255) would throw, while 150 at index 3 (max 65535) is accepted.
        /// </summary>
        private void init_timing(uint[] timings)
        {
            int max_uint8 = 255;
            int min_ = 0;
            int max_uint16 = 65535;

            if (timings.Length == m_data.timing.value.Length)
            {
                m_data.timing.value[0].Minimum = (decimal)min_;
                m_data.timing.value[0].Maximum = (decimal)max_uint8;
                m_data.timing.value[0].Value = (decimal)timings[0];

                m_data.timing.value[1].Minimum = (decimal)min_;
                m_data.timing.value[1].Maximum = (decimal)max_uint8;
                m_data.timing.value[1].Value = (decimal)timings[1];

                m_data.timing.value[2].Minimum = (decimal)min_;
                m_data.timing.value[2].Maximum = (decimal)max_uint8;
                m_data.timing.value[2].Value = (decimal)timings[2];

                m_data.timing.value[3].Minimum = (decimal)min_;
                m_data.timing.value[3].Maximum = (decimal)max_uint16;
                m_data.timing.value[3].Value = (decimal)timings[3];

                m_data.timing.value[4].Minimum = (decimal)min_;
                m_data.timing.value[4].Maximum = (decimal)max_uint8;
                m_data.timing.value[4].Value = (decimal)timings[4];
            }
        }
        /// <summary>
        /// Can be reached from a non-UI thread as a Done callback. In that case it re-enters itself
        /// through the panel's Invoke, which blocks until the UI thread has applied the update.
        /// </summary>
        private void onRequestPerformed(CRequest req)
        {
            if (m_data.panel.InvokeRequired)
            {
                m_data.panel.Invoke(new Action<CRequest>(onRequestPerformed), new object[] { req });
            }
            else
            {
                CPic.Status sta = req.Status;
                if (sta != null)
                {
                    // Expects at least three voltages; a fourth, when present, goes to the battery
                    // label. Values are rounded to two decimals, so 12.3456 is shown as 12.35 V.
                    m_data.status.DC_in.Text = Math.Round(sta.voltages[0], 2).ToString() + " V";
                    m_data.status.lnb_in.Text = Math.Round(req.Status.voltages[1], 2).ToString() + " V";
                    m_data.status.lnb_loop.Text = Math.Round(req.Status.voltages[2], 2).ToString() + " V";

                    var bat = req.Status.voltages;
                    if(bat.Length >= 4)
                    {
                        batVoltageLabel.Text = Math.Round(bat[3], 2).ToString() + " V";    
                    }

                    // If sta_voltage matches none of the three settings, all three radio buttons
                    // end up unchecked.
                    m_data.status.V0.Checked = (req.Status.sta_voltage == CPic.CFG.CFG_SET_0V) ? true : false;
                    m_data.status.V13.Checked = (req.Status.sta_voltage == CPic.CFG.CFG_SET_13V) ? true : false;
                    m_data.status.V18.Checked = (req.Status.sta_voltage == CPic.CFG.CFG_SET_18V) ? true : false;

                    m_data.status.tone_on.Checked = req.Status.sta_22kHz;
                    m_data.status.tone_off.Checked = (!req.Status.sta_22kHz) ? true : false;
                    m_data.status.loop_on.Checked = req.Status.sta_loop;
                    m_data.status.loop_off.Checked = (!req.Status.sta_loop) ? true : false;

                    // Any button function other than SCAN_SWITCH is shown as on-the-go.
                    if (req.Status.btnFunction == CPic.BtnFunction.SCAN_SWITCH)
                    {
                        scanSwitchBtn.Checked = true;
                        onTheGoBtn.Checked = false;
                    }
                    else
                    {
                        scanSwitchBtn.Checked = false;
                        onTheGoBtn.Checked = true;
                    }

                    var autoStandBy = req.Status.autoStandbyMin;
                    // Only -1 through 254 are displayed. The range is set before the value, with
                    // Maximum = 255 - 1 = 254. Anything else disables the group box and leaves the
                    // previous number in place.
                    if (autoStandBy >= -1 && autoStandBy < 255)
                    {
                        autoStandbyGroupBox.Enabled = true;
                        autoStandbyNumericUpDown.Minimum = (decimal)(-1);
                        autoStandbyNumericUpDown.Maximum = (decimal)byte.MaxValue - 1;
                        autoStandbyNumericUpDown.Value = (decimal)req.Status.autoStandbyMin;
                    }
                    else
                    {
                        autoStandbyGroupBox.Enabled = false;
                    }
                }

                // Timings are applied only when the response carries them, such as after the
                // programmer-values read.
                if (req.Timings != null)
                {
                    init_timing(req.Timings);
                }
            }
        }
        private void onClick(object sender, EventArgs e)
        {
            // The programmer button is a read: it attaches a Done callback and sends no timings.
            // Apply is a write: it fills Timings but attaches no callback, so the fields are not
            // refreshed afterward.
            if (sender == m_data.timing.programmer || sender == m_data.timing.apply)
            {
                CRequest req = new CRequest(CRequest.TYPE.PROGRAMMER_TIMINGS);
                Data.Timing tim = m_data.timing;
                if (sender == tim.programmer)
                {
                    req.Done = onRequestPerformed;
                }
                else if (sender == tim.apply)
                {
                    req.Timings = new uint[tim.value.Length];
                    for (int i = 0; i < m_data.timing.value.Length; ++i)
                    {
                        // decimal.ToInt32 truncates any fraction; field ranges of at most 65535
                        // keep the result non-negative, so the uint cast holds the same number.
                        req.Timings[i] = (uint)decimal.ToInt32(m_data.timing.value[i].Value);
                    }
                }

                OnRequest(this, req);
            }
            else if (sender == m_data.timing.dflt)
            {
                // Resets only the on-screen fields; nothing reaches the device until Apply is
                // clicked.
                init_timing(Default_Timings);
            }
            else if (sender == statusReadBtn || sender == statusApplyBtn)
            {
                var request = new CRequest(CRequest.TYPE.PROGRAMMER_STATUS);
                // Both Refresh and status Apply attach the callback, so the status returned after
                // a write repopulates the controls.
                request.Done = onRequestPerformed;

                if (sender == statusApplyBtn)
                {
                    // Stays INVALID when none of the three voltage radio buttons is checked.
                    CPic.CFG config = CPic.CFG.INVALID;
                    var tone = m_data.status.tone_on.Checked;
                    var loop = m_data.status.loop_on.Checked;
                    if (m_data.status.V0.Checked)
                    {
                        config = CPic.CFG.CFG_SET_0V;
                    }
                    else if (m_data.status.V13.Checked)
                    {
                        config = CPic.CFG.CFG_SET_13V;
                    }
                    else if (m_data.status.V18.Checked)
                    {
                        config = CPic.CFG.CFG_SET_18V;
                    }

                    request.Status = new CPic.Status(config, tone, loop);

                    // SCAN_SWITCH is chosen when the scan-switch radio is checked, otherwise
                    // ON_THE_GO.
                    request.Status.btnFunction = (scanSwitchBtn.Checked)
                        ? request.Status.btnFunction = CPic.BtnFunction.SCAN_SWITCH
                        : request.Status.btnFunction = CPic.BtnFunction.ON_THE_GO;

                    // When the auto-standby field is disabled, autoStandbyMin keeps whatever the
                    // Status constructor gave it.
                    if (autoStandbyNumericUpDown.Enabled)
                    {
                        request.Status.autoStandbyMin = decimal.ToInt32(autoStandbyNumericUpDown.Value);
                    }
                }

                OnRequest(this, request);
            }
        }
    }
}
