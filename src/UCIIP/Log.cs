/*
 * Implements CConsole as a window around one docked RichTextBox. write and writeline both hand
 * text to writeInternal, and writeline first prefixes the local time and appends a newline. clear
 * empties the box, and disconnect changes only the title. When the form starts closing it marks
 * itself as closing and raises LogConsoleClosed with itself as the argument.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using COMMON;

namespace UCIIP
{
 public partial class Log : Form, CConsole
 {
  /// <summary>
  /// Handler type for LogConsoleClosed; it receives the console that is closing.
  /// </summary>
  public delegate void LogConsoleClosedEventHandler(CConsole console);

  private RichTextBox richTextBox1;
  private Container components;
  private Log.LogConsoleClosedEventHandler m_LogConsoleClosed;
  /// <summary>
  /// Set to true in onFormClosing; volatile, so a read on another thread sees the write.
  /// </summary>
  private volatile bool m_closing;

  public event Log.LogConsoleClosedEventHandler LogConsoleClosed {
   // Synchronized locks on the instance, so concurrent add and remove calls cannot lose a
   // subscriber while the delegates are combined.
   [MethodImpl (MethodImplOptions.Synchronized)]
   add {
    m_LogConsoleClosed = (Log.LogConsoleClosedEventHandler) Delegate.Combine (m_LogConsoleClosed, value);
   }
   [MethodImpl (MethodImplOptions.Synchronized)]
   remove {
    m_LogConsoleClosed = (Log.LogConsoleClosedEventHandler) Delegate.Remove (m_LogConsoleClosed, value);
   }
  }

  #region Events
  [SpecialName]
  protected void raise_LogConsoleClosed(CConsole value0)
  {
   // Copies the delegate to a local first, so a remove on another thread between the null check
   // and the call cannot leave it null.
   Log.LogConsoleClosedEventHandler handler = this.m_LogConsoleClosed;
   if (handler != null)
    handler (value0);
  }
  #endregion

  #region CConsole
  public virtual void write(string str)
  {
   writeInternal (str);
  }
  public virtual void writeline(string str)
  {
   DateTime now = DateTime.Now;
   String time;
   // hh is the 12-hour clock with no AM/PM marker: at 14:05:03.007 the prefix is "[02:05:03:007]:
   // ".
   time = now.ToString ("[hh:mm:ss:fff]: ");
   str = str.Insert(0, time);
   this.writeInternal (str + "\n");
  }
  public virtual void clear () {
   richTextBox1.Clear();
  }
  public virtual void disconnect ()
  {
   Text = "Console (disconnected)";                                   
  }
  #endregion
  #region Constructor
  private void Constructor()
  {
   Text = "Console (connected)";                                      
   FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.onFormClosing);
   richTextBox1.Font = new System.Drawing.Font("Lucida Console", 10.0f, System.Drawing.FontStyle.Regular);
  }
  #endregion
  #region Destructor
  private void Destructor()
  {
  }
  #endregion
  #region Events
  private void onFormClosing (object sender, System.Windows.Forms.FormClosingEventArgs e)
  {
   m_closing = true;
   raise_LogConsoleClosed (this);
  }
  #endregion

  public Log() {
   // flag stays false if InitializeComponent or Constructor throws, and the finally block then
   // disposes the half-built form before the exception propagates.
   bool flag = false;
   try
   {
    InitializeComponent();
    // Must follow InitializeComponent, because it sets the font on the richTextBox1 created there.
    Constructor();
    flag = true;
   }
   finally
   {
    if (!flag)
     base.Dispose(true);
   }
  }
  #region Destructor
  private void DisposeComponents()
  {
   Destructor();
   if(components != null)
    components.Dispose();
  }
  #endregion
  private void InitializeComponent ()
  {
   richTextBox1 = new System.Windows.Forms.RichTextBox();
   this.SuspendLayout();

   richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
   richTextBox1.Location = new System.Drawing.Point(0,0);
   richTextBox1.Name = "richTextBox1";
   richTextBox1.Size = new System.Drawing.Size(584,362);
   richTextBox1.TabIndex = 1;
   richTextBox1.Text = "";

   AutoScaleDimensions = new SizeF(6.0f, 13.0f);
   AutoScaleMode = AutoScaleMode.Font;
   ClientSize = new System.Drawing.Size(584, 362);
   Controls.Add(richTextBox1);
   Name = "Log";
   ShowIcon = false;
   Text = "Log";
   StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

   ResumeLayout(false);
  }

  [HandleProcessCorruptedStateExceptions]
  protected override void Dispose(bool disposing)
  {
   if (disposing)
   {
    // base.Dispose runs in finally, so the form is still disposed if freeing the components
    // throws.
    try
    {
     DisposeComponents();
    }
    finally
    {
     base.Dispose(true);
    }
   }
   else
    base.Dispose(false);
  }
 }
}
