/*
 * TabDevStatus.cs
 */

using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows a device status tab made of caption and value labels for model, firmware, configuration
/// and temperature, a grid of 32 UB rows, and a check box that sends AGC requests. Each time the
/// tab becomes visible, the grid is reset and Request is raised with one composite request holding
/// a device probe, a temperature frame and three mask frames. Frame answers come back through
/// onAnswer, which routes them by sender to handlers that fill grid rows. The available mask then
/// triggers per-UB frequency and switch requests, first for available UBs and, once that request is
/// done, for the rest. Handlers that may run off the UI thread use Invoke before touching controls.
/// </summary>
public class CTabDevStatus
{
  public event RequestEventHandler Request;
    
  /// <summary>
  /// The caller must assign tablePanel, grid, agcControl and the column fields before constructing
  /// CTabDevStatus, since the constructor uses them without null checks; panel is needed once the
  /// tab is shown or a request completes.
  /// </summary>
  public class Data
  {
    public static int LABEL_MODEL = 0;
    public static int LABEL_FIRMWARE = 1;
    public static int LABEL_CONFIG = 2;
    public static int LABEL_TEMPERATURE = 3;
    public static int LABEL_LAST = 4;
    
    public Panel panel;
    public TableLayoutPanel tablePanel;
    
    public DataGridView grid;
    
    /// <summary>
    /// labels[0,l] holds captions and labels[1,l] holds values; only labels[2,1] is created in the
    /// third row, as the extra line under the firmware value, and the other [2,*] entries stay
    /// null.
    /// </summary>
    public Label[,] labels;
    
    public CheckBox agcControl;
    
    public DataGridViewTextBoxColumn ub;
    public DataGridViewImageColumn available;
    public DataGridViewImageColumn used;
    public DataGridViewImageColumn locked;
    public DataGridViewTextBoxColumn frequency;
    public DataGridViewTextBoxColumn switches;
    
    public Data()
    {
      labels = new Label[3,LABEL_LAST];
    }
    
    /// <summary>
    /// Rows are assigned in order: model 0 and 1, firmware 2 and 3 plus its extra row 4,
    /// configuration 5 and 6, temperature 7 and 8. onProbeRequestPerformed relies on this when it
    /// resizes RowStyles[4].
    /// </summary>
    public void CreateLabels()
    {
      Label label;
      
      int r = 0;
      for (int l = 0; l < LABEL_LAST; l++) {
        label = new Label();
        label.AutoSize = true;
        label.Dock = DockStyle.Fill;
        label.Location = new Point(3, 0);
        label.Name = "label-0." + l;
        label.Size = new Size(274, 27);
        label.TabIndex = 0;
        
        // The caption spans both columns so that value rows, placed in column 1 only, appear
        // indented beneath it.
        tablePanel.Controls.Add(label, 0, r);
        tablePanel.SetColumnSpan(label, 2);
        labels[0,l] = label;
        r++;
        
        label = new Label();
        label.AutoSize = true;
        label.Dock = DockStyle.Fill;
        label.Location = new Point(31, 27);
        label.Name = "label-1." + l;
        label.Size = new Size(246, 27);
        
        tablePanel.Controls.Add(label, 1, r);
        labels[1,l] = label;
        r++;
        
        if (l == 1) {
          label = new Label();
          label.AutoSize = true;
          label.Dock = DockStyle.Fill;
          label.Location = new Point(31, 0);
          label.Name = "label-2." + l;
          label.Size = new Size(274, 27);
          
          tablePanel.Controls.Add(label, 1, r);
          r++;
          labels[2,1] = label;
        }
      }
    }

  }


  // FIELDS
  private Data m_data;
  
  /// <summary>
  /// One row per UB, bound to the grid; handlers change these objects in place and then invalidate
  /// the matching grid cells.
  /// </summary>
  private DB_UB_Status[] m_ub;
  
  private Image m_blank, m_tick, m_cross, m_lock, m_unlock;
  
  /// <summary>
  /// Last mask from the availability frame, where bit i set means row i is available; onFrequency
  /// and onAvailableBandsPerformed read it later.
  /// </summary>
  private UInt32 m_available;
  
  // FILTERS
  
  private CFrameUbAvail m_frame_ub_available;
  private CFrameUbInUse m_frame_ub_used;
  private CFrameUbPin m_frame_ub_protected;
  
  private CFrameGetTemperature m_frame_temperature;
  
  
  // CTOR
  public CTabDevStatus(CResource resource, Data data)
  {
    m_data = data;
    // Must run before the captions below are set, because it creates the labels array entries.
    m_data.CreateLabels();
    
    m_data.labels[0,Data.LABEL_MODEL].Text = "Model:";
    m_data.labels[0,Data.LABEL_FIRMWARE].Text = "Firmware Version:";
    m_data.labels[0,Data.LABEL_CONFIG].Text = "Configuration Version:";
    m_data.labels[0,Data.LABEL_TEMPERATURE].Text = "Temperature:";
    
    
    
    // local icons
    
    m_blank = resource.get(CResource.ICON.BLANK);
    m_tick = resource.get(CResource.ICON.TICK);
    m_cross = resource.get(CResource.ICON.CROSS);
    m_lock = resource.get(CResource.ICON.LOCK);
    m_unlock = resource.get(CResource.ICON.UNLOCK);
    
    int i;
    
    // 32 rows, one for each bit of the UInt32 masks.
    m_ub = new DB_UB_Status[32];
    for (i = 0; i < m_ub.Length; i++) {
      m_ub[i] = new DB_UB_Status();
      
      string s = "UB " + (i + 1);
      m_ub[i].UB = s;
      m_ub[i].Available = m_blank;
      m_ub[i].Used = m_blank;
      m_ub[i].Protected = m_blank;
    }
    
    m_data.grid.DataSource = m_ub;
    
    // controls
    
    m_data.agcControl.Text = "Analog Emulation";
    // Setting the box to Indeterminate when the tab is shown also raises CheckedChanged, and
    // onCheckedChanged ignores that state.
    m_data.agcControl.CheckedChanged += new EventHandler(onCheckedChanged);
    
    // filters
    
    m_frame_ub_available = new CFrameUbAvail();
    // All four frames share onAnswer, which tells them apart by comparing the sender with these
    // fields.
    m_frame_ub_available.Answer += onAnswer;
    
    m_frame_ub_used = new CFrameUbInUse();
    m_frame_ub_used.Answer += onAnswer;
    
    m_frame_ub_protected = new CFrameUbPin();
    m_frame_ub_protected.Answer += onAnswer;
    
    m_frame_temperature = new CFrameGetTemperature();
    m_frame_temperature.Answer += onAnswer;
    
    m_data.locked.Visible = true;
    // A visible switches column also makes prepare_req_ub add a switch frame for each UB.
    m_data.switches.Visible = true;
  }

  // INTERFACE

  public void onTabVisibleChanged(bool visible)
  {
    if (visible) {
      // Shows no known AGC state; because onCheckedChanged skips Indeterminate, this sends no AGC
      // request.
      m_data.agcControl.CheckState = CheckState.Indeterminate;
      
      for (int i = 0; i < m_ub.Length; i++) {
        string s = "UB " + (i + 1);
        m_ub[i].UB = s;
        m_ub[i].Available = m_blank;
        m_ub[i].Used = m_blank;
        m_ub[i].Protected = m_blank;
        m_ub[i].Frequency = 0;
        m_ub[i].Switches = 0;
      }
      
      // prepare Probe request
      
      CFilter[] filters = new CFilter[3];
      filters[0] = m_frame_ub_available;
      filters[1] = m_frame_ub_used;
      filters[2] = m_frame_ub_protected;
      
      CRequest[] requests = new CRequest[3];
      requests[0] = prepare_req_probe();
      requests[1] = new CRequest(m_frame_temperature);
      requests[2] = new CRequest(filters);
      
      // The probe comes first, then temperature, then the three mask frames grouped into one
      // request.
      CRequest req = new CRequest(requests);
      RequestEventHandler rc = Request;
      if (rc != null) {
        rc(this, req);
      }
    }
    
    // Runs for both showing and hiding; hiding only hides the panel and sends nothing.
    m_data.panel.Visible = visible;
  }
  
  
  private CRequest prepare_req_probe()
  {
    CRequest req = new CRequest(CRequest.TYPE.DEVICE_PROBE);
    req.Probe = null;
    // onProbeRequestPerformed does nothing while req.Probe is still null.
    req.Done = onProbeRequestPerformed;
    return req;
  }
  
  /// <summary>
  /// Chains frames through Next, starting from a dummy head so that the first append needs no
  /// special case. For mask 0b101 with switches visible, the chain is freq(0), switches(0),
  /// freq(2), switches(2).
  /// </summary>
  private CRequest prepare_req_ub(UInt32 mask)
  {
    CFilter head = new CFilter();
    CFilter next = head;
    
    for (int i = 0; i < m_ub.Length; i++) {
      if ((mask & (1 << i)) != 0) {
        CFrameUbFreq uf = new CFrameUbFreq(i);
        uf.Freq += onFrequency;
        next.Next = uf;
        next = next.Next;
        
        if (m_data.switches.Visible) {
          CFrameUbSwitches us = new CFrameUbSwitches(i);
          us.Switches += onSwitches;
          next.Next = us;
          next = next.Next;
        }
      }
    }

    return new CRequest(head.Next, true);
  }


  // HANDLERS

  private void onCheckedChanged(Object sender, EventArgs e)
  {
    CheckState cs = m_data.agcControl.CheckState;
    // Only Checked or Unchecked send a request: Checked sends analog emulation and Unchecked sends
    // restore.
    if (cs != CheckState.Indeterminate) {
      CFilter filter;
      if (cs == CheckState.Checked) {
        filter = new CFrameAgcAnalogEmulation();
      } else {
        filter = new CFrameAgcRestore();
      }
      
      CRequest req = new CRequest(filter);
      RequestEventHandler rc = Request;
      if (rc != null) {
        rc(this, req);
      }
    }
  }
  
  /// <summary>
  /// Called from frame handlers that may be off the UI thread, so it re-enters itself through
  /// Invoke. A null argument invalidates the whole grid; otherwise its flags pick a cell, a column
  /// or a row.
  /// </summary>
  private void refreshDataGridView(RefreshGrid r)
  {
    if (m_data.grid.InvokeRequired) {
      m_data.grid.Invoke(new RefreshGrid.EventHandler(refreshDataGridView), r);
    } else {
      if (r == null) {
        m_data.grid.Invalidate();
      } else {
        bool column = r.column;
        if (column && r.row) {
          m_data.grid.InvalidateCell(r.c, r.r);
        } else if (column) {
          m_data.grid.InvalidateColumn(r.c);
        } else if (r.row) {
          m_data.grid.InvalidateRow(r.r);
        }
      }
    }
  }
    
  /// <summary>
  /// Senders other than the four stored frames are ignored.
  /// </summary>
  private void onAnswer(Object sender, byte[] answer)
  {
    CFrameGetTemperature temperature = m_frame_temperature;
    
    if (sender == temperature) {
      onTemperature(temperature.Temperature);
      return;
    }
    
    CFrameUbAvail ubAvail = m_frame_ub_available;
    if (sender == ubAvail) {
      onMaskAvailable(ubAvail.Mask);
      return;
    }
    
    CFrameUbInUse ubUsed = m_frame_ub_used;
    if (sender == ubUsed) {
      onMaskUsed(ubUsed.Mask);
      return;
    }
    
    CFrameUbPin ubProtected = m_frame_ub_protected;
    if (sender == ubProtected) {
      onMaskProtected(ubProtected.Mask);
      return;
    }
  }
  
  private void onMaskAvailable(UInt32 mask)
  {
    // Stored before the follow-up request is built, so onFrequency and onAvailableBandsPerformed
    // see this mask.
    m_available = mask;
    
    for (int i = 0; i < m_ub.Length; i++) {
      Image img;
      if ((mask & (1 << i)) != 0) {
        img = m_tick;
      } else {
        img = m_cross;
      }
      m_ub[i].Available = img;
    }
    
    refreshDataGridView(new RefreshGrid(m_data.available.Index));
    
    // request Status for available UBs
    
    if (m_available > 0) {
      CRequest req = prepare_req_ub(m_available);
      req.Done = onAvailableBandsPerformed;
      
      RequestEventHandler rc = Request;
      if (rc != null) {
        rc(this, req);
      }
    }
  }
  
  private void onMaskUsed(UInt32 mask)
  {
    for (int i = 0; i < m_ub.Length; i++) {
      Image img;
      if ((mask & (1 << i)) != 0) {
        img = m_tick;
      } else {
        img = m_cross;
      }
      m_ub[i].Used = img;
    }
    
    refreshDataGridView(new RefreshGrid(m_data.used.Index));
  }
  
  private void onMaskProtected(UInt32 mask)
  {
    for (int i = 0; i < m_ub.Length; i++) {
      Image img;
      if ((mask & (1 << i)) != 0) {
        img = m_lock;
      } else {
        img = m_unlock;
      }
      m_ub[i].Protected = img;
    }
    
    refreshDataGridView(new RefreshGrid(m_data.locked.Index));
  }

  private void onFrequency(int ub, int freq)
  {
    int f;
    // UBs outside the available mask show 0 even when a frequency was answered, which covers the
    // second pass started in onAvailableBandsPerformed.
    if ((m_available & (1 << ub)) != 0) {
      f = freq;
    } else {
      f = 0;
    }
    
    m_ub[ub].Frequency = f;
    
    refreshDataGridView(new RefreshGrid(m_data.frequency.Index, ub));
  }

  private void onSwitches(int ub, int switches)
  {
    m_ub[ub].Switches = switches;
    
    refreshDataGridView(new RefreshGrid(m_data.switches.Index, ub));
  }
  
  
  // DONE
  
  private void onAvailableBandsPerformed(CRequest req)
  {
    if (m_data.panel.InvokeRequired) {
      m_data.panel.Invoke(new Action<CRequest>(onAvailableBandsPerformed), req);
    } else {
      UInt32 mask = ~m_available;
      if (mask != 0) {
        CRequest r = prepare_req_ub(mask);
        RequestEventHandler rc = Request;
        if (rc != null) {
          rc(this, r);
        }
      }
    }
  }
  
  private void onProbeRequestPerformed(CRequest req)
  {
    CVersion.Probe probe = req.Probe;
    // The null check comes before Invoke, so an empty probe is never marshalled.
    if (probe != null) {
      if (m_data.panel.InvokeRequired) {
        m_data.panel.Invoke(new Action<CRequest>(onProbeRequestPerformed), req);
      } else {
        // Values are reset to "?" first, so any field the probe cannot fill stays "?".
        m_data.labels[1,0].Text = "?";
        m_data.labels[1,1].Text = "?";
        m_data.labels[2,1].Text = "";
        
        UInt32 rfw = 0;
        // For this OS and a firmware word at or above 0x24 << 24, bit 23 is moved into DebugFW,
        // the low 16 bits become BundleCRC, and bits 16 to 31 shift down to bits 8 to 23. For
        // example, 0x24123456 gives BundleCRC 0x3456 and Firmware 0x241200.
        if (probe.Os == OS.BROADCOM) {
          UInt32 firmware = probe.Firmware;
          if (firmware >= (0x24 << 24)) {
            if ((firmware & (1 << 23)) != 0) {
              probe.Firmware = firmware & ~((UInt32)(1 << 23));
              probe.DebugFW = true;
            }
            UInt32 fw1 = probe.Firmware;
            probe.BundleCRC = (UInt16)fw1;
            UInt32 fw = (fw1 >> 8) & 0xFFFF00;
            probe.Firmware = fw;
            CDevice[] devices = probe.Devices;
            if (devices != null && devices.Length == 1) {
              devices[0].RuntimeFw = fw;
            }
          } else {
            probe.BundleCRC = 0;
          }
        } else {
          probe.BundleCRC = 0;
        }
        
        // Later replaced by the device's RuntimeFw when exactly one device is reported.
        rfw = probe.Firmware;
        
        UInt32 cfg = probe.Configuration;
        string scfg;
        // A zero configuration shows "?", but a single reported device overwrites this with its
        // runtime configuration.
        if (cfg != 0) {
          scfg = CStringConverter.firmware(cfg, '.');
        } else {
          scfg = "?";
        }
        m_data.labels[1,2].Text = scfg;
        
        CDevice[] ds = probe.Devices;
        if (ds != null && ds.Length == 1) {
          m_data.labels[1,0].Text = ds[0].ToString();
          rfw = probe.Devices[0].RuntimeFw;
          m_data.labels[1,2].Text = CStringConverter.firmware(probe.Devices[0].RuntimeCfg, '.');
        } else if (probe.Answer) {
          m_data.labels[1,0].Text = "not supported";
        }
        
        // A zero firmware leaves the value at "?" and the CRC line empty.
        if (rfw != 0) {
          string s = " ";
          // Values of 1 << 16 or more are formatted as the full word and smaller ones as 16 bits;
          // 0x241200 takes the first branch.
          if (rfw >= (1 << 16)) {
            s += CStringConverter.firmware(rfw, '.');
          } else {
            s += CStringConverter.firmware((UInt16)rfw, '.');
          }
          
          if (probe.DebugFW) {
            s += " debug";
          }
          
          string srpt = "";
          
          UInt16 crc = probe.BundleCRC;
          if (crc > 0) {
            // The lookup may write a description into srpt, and two spaces then separate it from
            // the CRC, as in "desc  (CRC=0x3456)".
            if (CVersion.Instance().m_crcMap.getDescForDbCrc(crc, ref srpt)) {
              srpt += "  ";
            }
            
            srpt += "(CRC=0x";
            srpt += probe.BundleCRC.ToString("X4");
            srpt += ")";
          }
          
          m_data.labels[2,1].Text = srpt;
          if (srpt.Length > 0) {
            m_data.labels[2,1].AutoSize = true;
            // Row 4 is the extra firmware row built by CreateLabels; it gets 10 percent height
            // when there is text and 0 to hide it.
            m_data.tablePanel.RowStyles[4] = new RowStyle(SizeType.Percent, 10);
          } else {
            m_data.labels[2,1].AutoSize = false;
            m_data.tablePanel.RowStyles[4] = new RowStyle(SizeType.Percent, 0);
          }
          m_data.labels[1,1].Text = s;
        }
      }
    }
  }

  private void onTemperature(int temperature)
  {
    if (m_data.labels[1,3].InvokeRequired) {
      m_data.labels[1,3].Invoke(new Action<int>(onTemperature), temperature);
    } else {
      string t = "?";
      
      // The value 0x100 is shown as "?" and any other value in degrees Celsius.
      if (temperature != 0x100) {
        t = temperature + "°C";
      }
      m_data.labels[1,3].Text = t;
    }
   }

}
