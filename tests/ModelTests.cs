/*
 * Works on the device catalogue singleton from CVersion.Instance(). A catalogue device is made the
 * default, its private database is reached by reflection and saved as a text, binary or .dsq file,
 * and loading that file must give back the same device and bytes. The class also covers the AGC
 * tilt of a second item, the CRC description map, refusal of malformed text files and the update
 * folder built from text files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class ModelTests
{
    public static CDevice CatalogueDevice(int item)
    {
        CDevice dev = CVersion.Instance().Devices.Single(d => d.Item == item);
        CVersion.Instance().setDefault(dev);
        return dev;
    }

    /// <summary>The device's configuration, as Save to file writes it.</summary>
    public static CDevice.IDatabase Database(CDevice dev)
    {
        return (CDevice.IDatabase)typeof(CDevice).GetField("m_database", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dev);
    }

    public static byte[] binary(CDevice dev, Scratch s)
    {
        // A new GUID name on each call keeps two images taken in one test from overwriting each
        // other before they are compared.
        string file = s.File(Guid.NewGuid() + ".bin");
        Database(dev).ToBinFile(dev, file);
        return File.ReadAllBytes(file);
    }

    [Fact]
    public void EditedDefaultConfigurationGoesThroughTextAndBinaryFilesUnchanged()
    {
        using (var s = new Scratch())
        {
            CDevice dev = CatalogueDevice(5151);
            DB_DEV_Config[] bands = dev.CurrentChannelConfig.cfg;
            bands[1].Frequency = 1266.5m;
            bands[9].Bandwidth = 30;
            byte[] image = binary(dev, s);
            Database(dev).ToTxtFile(dev, s.File("edited.txt"));
            File.WriteAllBytes(s.File("edited.bin"), image);

            foreach (string name in new[] { "edited.txt", "edited.bin" })
            {
                CatalogueDevice(5151);
                CDevice loaded = CVersion.Instance().load(s.File(name)).Devices.Single();
                Assert.Equal(1266.5m, loaded.CurrentChannelConfig.cfg[1].Frequency);
                Assert.Equal(30, loaded.CurrentChannelConfig.cfg[9].Bandwidth);
                // The reloaded device must produce, byte for byte, the image taken after the
                // edits, whether it came from the text file or the binary file.
                Assert.Equal(image, binary(loaded, s));
            }
        }
    }

    [Fact]
    public void LoadingADsqFileFindsItsCatalogueDevice()
    {
        using (var s = new Scratch())
        {
            CDevice dev = CatalogueDevice(5151);
            Database(dev).ToDsqFile(dev, s.File("config.dsq"));
            CVersion.Probe probe = CVersion.Instance().load(s.File("config.dsq"));
            Assert.Equal(5151, probe.Devices.Single().Item);
            // The probe of a .dsq file also carries a configuration, which must equal the device's
            // ProdCfg.
            Assert.Equal(dev.ProdCfg, probe.Configuration);
        }
    }

    [Fact]
    public void AgcTiltOfTheBroadcomDeviceKeepsItsTenths()
    {
        CDevice dev = CatalogueDevice(5376);
        Assert.Equal(-9.6m, dev.AGC.getNegativeTilt());
        Assert.Equal(0m, dev.AGC.getPositiveTilt());
    }

    [Fact]
    public void CrcDescriptionsAreKeyedByTheirTwoBytesAndAMissingMapHasNone()
    {
        using (var s = new Scratch())
        {
            string desc = null;
            // A map file that does not exist makes the lookup return false rather than throw.
            Assert.False(new CDbMapFile(s.File("missing.txt")).getDescForDbCrc(0x012C, ref desc));
            File.WriteAllLines(s.File("dbmap.txt"), new[] { "1,44 = \"bundle A\"", "0,300 = \"bundle B\"" });
            // 0x012C is 300 = 1 * 256 + 44, so the entry written as the two bytes 1,44 answers.
            // The entry 0,300 does not, since desc comes back as bundle A.
            Assert.True(new CDbMapFile(s.File("dbmap.txt")).getDescForDbCrc(0x012C, ref desc));
            Assert.Equal("bundle A", desc);
        }
    }

    [Fact]
    public void MalformedTextFileIsRefused()
    {
        using (var s = new Scratch())
        {
            CDevice dev = CatalogueDevice(5151);
            Database(dev).ToTxtFile(dev, s.File("good.txt"));
            string[] lines = File.ReadAllLines(s.File("good.txt"));
            // Replaces one field of the UB2 line with a word that is not a number and keeps every
            // other line as written.
            File.WriteAllLines(s.File("bad.txt"), lines.Select(l => l.StartsWith("UB2 ") ? "UB2 =1258,3,forty,256" : l));
            Assert.Null(CVersion.Instance().load(s.File("bad.txt")));
            File.WriteAllLines(s.File("bad.txt"), lines.Select(l => l.StartsWith("50494") ? "50494=1-40" : l));
            Assert.Null(CVersion.Instance().load(s.File("bad.txt")));
        }
    }

    [Fact]
    public void UpdateFolderHoldsAnImageOfEachTextFileAndTheirIndex()
    {
        using (var s = new Scratch())
        {
            foreach (int item in new[] { 5151, 5376 })
            {
                CDevice dev = CatalogueDevice(item);
                Database(dev).ToTxtFile(dev, s.File(item + ".txt"));
            }
            CVersion.Instance().generatUpdate(s.Folder);
            string folder = s.File("update");
            byte[] index = File.ReadAllBytes(Path.Combine(folder, "cfg.bin"));
            // The index begins with a 12-byte header. It holds the records' CRC32 as a 32-bit
            // value at offset 2 and their byte length as a 32-bit integer at offset 8.
            var records = index.Skip(12).ToArray();
            Assert.Equal(records.Length, BitConverter.ToInt32(index, 8));
            Assert.Equal(Module1.crc32(records), BitConverter.ToUInt32(index, 2));
            // Records: CRC32, version, name, file; each field a type, a length and the value.
            var files = new System.Collections.Generic.List<string>();
            for (int r = 0; r < records.Length; )
            {
                uint crc = BitConverter.ToUInt32(records, r + 2);
                // Each field has a type byte and a length byte before its value. So the 4-byte CRC
                // value is at r+2, the version field fills r+6 to r+11, the name length is at r+13
                // and the file-name length is at r+15+name.
                int name = records[r + 13], file = records[r + 15 + name];
                string bin = System.Text.Encoding.ASCII.GetString(records, r + 16 + name, file);
                byte[] image = File.ReadAllBytes(Path.Combine(folder, bin));
                Assert.Equal(CDBLornerex.Size, image.Length);
                Assert.Equal(new CDBLornerex(image).CRC32, crc);
                files.Add(bin);
                // A record with a 4-byte name and the file name 5151.bin (8 bytes) spans 16 + 4 +
                // 8 = 28 bytes.
                r += 16 + name + file;
            }
            Assert.Equal(new[] { "5151.bin", "5376.bin" }, files.OrderBy(f => f));
        }
    }
}
