namespace UCIIP
{
 public partial class Log
 {
  /// <summary>
  /// Appends text to the console. Writers on other threads hand it over to the window's thread
  /// without waiting; once the window closes the text is dropped.
  /// </summary>
  private void writeInternal(string s)
  {
   if (m_closing || IsDisposed)
    return;
   if (InvokeRequired)
   {
    if (IsHandleCreated)
     BeginInvoke(new System.Action<string>(writeInternal), s);
    return;
   }
   richTextBox1.AppendText(s);
   richTextBox1.SelectionStart = richTextBox1.TextLength;
   richTextBox1.ScrollToCaret();
  }
 }
}
