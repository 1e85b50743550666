/*
 * Builds firmware update files of frames, feeds them to the update view, and checks the box from
 * Programmer.Reset() and the frames seen on its bus. update() sits between the view and the
 * worker: it collects each request the view raises and posts it to the worker until the status box
 * turns a final colour. The frame generator panel is driven the same way, with its Request event
 * running each request to completion.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>Task › Update, gang mode and the frame generator, on the stand-in.</summary>
public class UpdateTests : OnStandIn
{
    /// <summary>A firmware update of two sectors of the Entropic firmware block, version word first.</summary>
    private string updateFile(string name, int version, string header)
    {
        var lines = new StringBuilder(header + "\n");
        foreach (int offset in new[] { 0x8000, 0x9000 })
        {
            // Bytes 0 to 2 are zero and byte 3 holds the version. The rest are (offset >> 12) ^ i,
            // since shift binds tighter than xor, so at index 4 the sector at 0x8000 holds 8 ^ 4 =
            // 12 and the one at 0x9000 holds 13.
            byte[] data = Enumerable.Range(0, 32).Select(i => (byte)(i < 4 ? (i == 3 ? version : 0) : offset >> 12 ^ i)).ToArray();
            // For offset 0x8000 this line reads 7F 02 00 80 00, the five-byte form that writes()
            // counts.
            lines.AppendFormat("7F 02 00 {0:X2} 00\n", offset >> 8);
            // The 32 data bytes go out as two lines of 16.
            for (int i = 0; i < data.Length; i += 16)
                lines.AppendLine("7F 10 " + CStringConverter.ToHex(data.Skip(i).Take(16).ToArray(), 16));
            lines.AppendLine("7F 20 00 00 20");
        }
        File.WriteAllText(s.File(name), lines.ToString());
        return s.File(name);
    }

    /// <summary>Presses Update with the file and runs what the view posts until its status is final.</summary>
    private Color update(UCIIP.tab_update view, string file, bool crc)
    {
        var posted = new BlockingCollection<CRequest>();
        view.onRequest += (o, r) => posted.Add(r);
        Private.field<RichTextBox>(view, "fileNameTextBox").Text = file;
        Private.call(view, "onNewFile", file);
        Private.field<CheckBox>(view, "crcCheckBox").Checked = crc;
        RichTextBox status = Private.field<RichTextBox>(view, "statusTextBox");
        Private.call(view, "updateButton_Click", view, EventArgs.Empty);
        var final = new[] { Color.LimeGreen, Color.Red, Color.Yellow };
        // The loop makes at most 400 waits of 50 ms, about 20 seconds if nothing is posted, and
        // retries a refused post every 20 ms.
        for (int i = 0; i < 400 && !final.Contains(status.BackColor); i++)
        {
            CRequest req;
            if (posted.TryTake(out req, 50))
                while (ipc.post(req) != 0) Thread.Sleep(20);
        }
        return status.BackColor;
    }

    private int writes()
    {
        return box.Bus.Count(f => f.Length == 5 && f[0] == 0x7F && f[1] == 0x02);
    }

    [Fact]
    public void UpdateSkipsSectorsAlreadyRightAndChecksTheVersions()
    {
        string file = updateFile("fw21.dsq", 21, "; FW 0.0.0.21 ; DB 20.5.1.0");
        var view = new UCIIP.tab_update();
        Assert.Equal(Color.LimeGreen, update(view, file, true));
        Assert.Equal(21u, box.Device.CurrentFirmware);
        Assert.Equal(2, writes());

        // Running the same file again leaves the write count at 2, since both sectors already
        // match.
        Assert.Equal(Color.LimeGreen, update(view, file, true));
        Assert.Equal(2, writes());

        // A file announcing other versions than the device reports after it.
        Assert.Equal(Color.Red, update(view, updateFile("fw22.dsq", 22, "; FW 0.0.0.23 ; DB 20.5.1.0"), false));
        // The header announces 23 but the image carries 22; the device still ends at 22 while the
        // result is red.
        Assert.Equal(22u, box.Device.CurrentFirmware);
    }

    [Fact]
    public void GangModeWritesWithoutWaitingForAnswers()
    {
        var view = new UCIIP.tab_update();
        view.setGangMode(true);
        Assert.Equal(Color.Yellow, update(view, updateFile("fw21.dsq", 21, "; FW 0.0.0.21 ; DB 20.5.1.0"), false));
        Assert.Equal(21u, box.Device.CurrentFirmware);
        Assert.DoesNotContain(box.Bus, f => f[0] == 0xAA);
    }

    [Fact]
    public void FrameGeneratorSendsListedAndHandMadeFrames()
    {
        var panel = new UCIIP.FrameGenPanel();
        CRequest sent = null;
        // Each request the panel raises runs through the worker here, so sent holds that request,
        // with its result, once onClick returns.
        panel.Request += (o, r) => sent = Run(r);
        ListBox frames = Private.field<ListBox>(panel, "frames");
        var crc = frames.Items.OfType<CNvramCrc>().Single();
        crc.Sector = 8;
        frames.SelectedItem = crc;
        Button send = Private.field<Button>(panel, "send");
        Private.call(panel, "onClick", send, EventArgs.Empty);
        Assert.Equal(0, sent.ResultCode);
        Assert.Equal(0xAF19D570u, crc.CRC);
        Assert.Equal("74 07 AF 19 D5 70 88", Private.field<RichTextBox>(panel, "receiveBuffer").Text.Trim());

        // By hand: the temperature query, then a frame the device does not answer.
        Private.field<CheckBox>(panel, "manual").Checked = true;
        Private.field<NumericUpDown>(panel, "sendBytes").Value = 3;
        Private.field<NumericUpDown>(panel, "receiveBytes").Value = 2;
        TextBox[] boxes = Private.field<TextBox[]>(panel, "m_textBox");
        boxes[0].Text = "A1"; boxes[1].Text = "03"; boxes[2].Text = "A4";
        Private.call(panel, "onClick", send, EventArgs.Empty);
        Assert.Equal("74 26", Private.field<RichTextBox>(panel, "receiveBuffer").Text.Trim());
        // Changing only the first byte is enough, and the receive box then holds nothing.
        boxes[0].Text = "C7";
        Private.call(panel, "onClick", send, EventArgs.Empty);
        Assert.Equal("", Private.field<RichTextBox>(panel, "receiveBuffer").Text.Trim());
    }
}
