/*
 * Turns a configuration image into frames and back again. writeDsq builds a filter chain from the
 * image and writes each filter's send buffer to a .dsq text file, and CProbeFilter.load followed
 * by CRequestParser.Config must rebuild the same bytes. A line that matches no frame loads as a
 * custom frame only while the static Module1.FULL_VERSION is true; otherwise the load returns null
 * and one message is shown.
 */
using System;
using System.IO;
using Xunit;

public class FrameTests
{
    private static string writeDsq(Scratch s, byte[] image)
    {
        string file = s.File("config.dsq");
        using (var writer = new StreamWriter(file))
            for (CFilter f = CDeviceWriter.Config(COMPRESSION.CWAES, image).Filter; f != null; f = f.Next)
                writer.WriteLine(f.SendBuffer);
        return file;
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void ConfigurationImageGoesThroughADsqFileUnchanged(int seed)
    {
        using (var s = new Scratch())
        {
            // One image that RLE shortens (long runs) and one it cannot (random bytes).
            var image = new byte[CDBLornerex.Size];
            if (seed == 0) image[7] = 0x42; else new Random(seed).NextBytes(image);
            string file = writeDsq(s, image);
            Assert.Contains(seed == 0 ? "7F 04 00 00 00" : "7F 00 00 00 00", File.ReadAllText(file));
            Assert.Equal(image, CRequestParser.Config(CProbeFilter.load(file)));
        }
    }

    [Fact]
    public void LineMatchingNoFrameIsACustomFrameInTheFullEditionAndRefusedOtherwise()
    {
        using (var s = new Scratch())
        {
            string file = s.File("unknown.dsq");
            File.WriteAllText(file, "12 34 56\n");
            CRequest req = CProbeFilter.load(file);
            Assert.IsType<CCustomFrame>(req.Next.Filter);
            Assert.Empty(s.Messages);
            Module1.FULL_VERSION = false;
            try
            {
                Assert.Null(CProbeFilter.load(file));
                Assert.Equal(new[] { "Invalid command: 12 34 56 " }, s.Messages);
            }
            finally
            {
                // The flag is process-wide, so it is restored even when an assertion fails, and
                // later tests still run in the full edition.
                Module1.FULL_VERSION = true;
            }
        }
    }
}
