/*
 * Identifies the connected programmer and loads configurations through a single shared instance.
 * probe sends query frames and reads configuration data, stores what answers in a Probe result,
 * and fills a 130-entry marker array. findBestDevices turns those markers into candidate devices,
 * and findBestDevice narrows them to one. The load overloads get configuration bytes from the
 * device, a file or memory. generatUpdate turns a folder of .txt configurations into .bin files
 * plus a cfg.bin index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public partial class CVersion
{
    /// <summary>
    /// Result of probe. Answer turns true as soon as any query or read succeeds.
    /// </summary>
    public class Probe
    {
        public bool Answer;                             /// The programmer has answered the frames
        public bool DebugFW;                            /// The programmer has a debug firmware written
        public UInt16 BundleCRC;                        /// The CRC of the generated bundle (Debug Firmware only)
        public uint Firmware;                           /// The programmer firmware
        public uint Configuration;                      /// The programmer configuration
        public string FriendlyName;                     /// The programmer friendly name
        public CDevice[] Devices;                       /// Devices identified on the mask that are valid on the programmer configuration
        public OS Os;                                   /// Defines the OS hardware of the programmer
        public int Group;                               /// Defines the group selected
        public byte Port;                               /// Defines the port selected

        /// <summary>
        /// The defaults describe "nothing detected", and Os stays UNKNOWN unless exactly one OS is
        /// found.
        /// </summary>
        public Probe()
        {
            Answer = false;
            DebugFW = false;
            BundleCRC = 0;
            Firmware = 0;
            Configuration = 0;
            FriendlyName = null;
            Devices = null;
            Os = OS.UNKNOWN;
            Group = 0;
            Port = 0;
        }
    }

        /********************************************/
        /********* Instance of the object ***********/
        /********************************************/
    private static CVersion m_instance = null;
    public static CVersion Instance()
    {
        // The instance is created on the first call, and every later call returns that same
        // object.
        if (m_instance == null)
            m_instance = new CVersion();

        return (m_instance);
    }

        /********************************************/
        /************ Members of the Object *********/
        /********************************************/
    public CDbMapFile m_crcMap;                        /// The dbmap, contains instances to all the dbm files of the different devices supported
    
    private ResourceManager m_resources;               /// A pointer to ResourceManager to access the resources of the current ucdriver instance
    private ResourceManager m_oem;                     /// A pointer to ResourceManager to access the oem of the current location

    private CDevice[] m_devices;                       /// All the devices supported main mask
    /// <summary>
    /// Used as the capacity of the array built by Devices before it is trimmed.
    /// </summary>
    private int m_count;                               /// The number of devices supported
    private CLoader m_loader;                          /// Load the binary files

    /// <summary>
    /// Devices tests each device index against this mask through Module1.isActiveProduct.
    /// </summary>
    private uint m_productMask;


    /// <summary>
    /// Keys are configuration versions with the low byte cleared, plus 1 for the wideband variant,
    /// as built in getDefLOFs.
    /// </summary>
    readonly private Dictionary<uint, LOFs> m_LOFsMap;
    readonly private Dictionary<UInt16, UInt16> m_baseItemsMap;


        /********************************************/
        /************ Getter/Setter of the Object ***/
        /********************************************/

    public DevInput getDefLOFs(uint configVer, bool wideband)
    {
        // Example: configVer 0x12345678 gives key 0x12345600, or 0x12345601 when wideband; if the
        // key is missing the method returns null.
        uint lofsKey = configVer & 0xFFFFFF00;
        LOFs res = new LOFs();

        if (wideband)
            ++lofsKey;

        if (m_LOFsMap.TryGetValue(lofsKey, out res))
            return new DevInput(new LO((int)res.loA.low, (int)res.loA.hi), new LO((int)res.loB.low, (int)res.loB.hi));

        return null;
    }

    public CDevice[] Devices
    {
        get 
        {
            // Entries that are non-null and active under the product mask are copied in order, and
            // the array is then shrunk to the number copied.
            var devs = new CDevice[m_count];
            int j = 0;

            for (int i = 0; i < m_devices.Length; i++)
                if (m_devices[i] != null && Module1.isActiveProduct(m_productMask, i))
                {
                    devs[j] = m_devices[i];
                    j++;
                }
            Array.Resize(ref devs, j);

            return (devs);
        }
    }

    [IndexerName("Device")]
    private CDevice this[int item]
    {
        get 
        {
            // Linear search by Item that returns the first match, or null if there is none.
            foreach (var dev in m_devices)
                if (dev != null && dev.Item == item)
                    return dev;
            return null;
        }
        
    }

    private uint[] init_marker()
    {
        // A zeroed array sized like the marker arrays that probe and load allocate directly.
        return (new uint[130]);
    }

        /********************************************/
        /************ Members of the Object *********/
        /********************************************/

    public Probe probe(CPic pic, CProgress.CAtom progress, bool full)
    {
        // Querying only starts when the device is powered and checkLNBPower(true) succeeds.
        // Progress runs through steps 0 to 4, then 5 or 6. Later queries are skipped once earlier
        // ones have supplied the data.
        Probe res = new Probe();
        var marker = new UInt32[130];
        var buffer = new byte[CDBLornerex.Size];
        var readParams = new CDeviceReader.Params();

        if (progress != null)
        {
            progress.Text = null;
            progress.Step = (uint)0;
        }

        if (pic.DevicePowered && pic.checkLNBPower(true))
        {
            if (progress != null)
            {
                progress.Text = null;
                progress.Step = (uint)1;
            }

                                                                        /// Download the firmware version
            var cmd0 = new CFrameGetSwVersion();
            // onAnswer returns 0 only when the reply passed the frame's check_answer.
            if (cmd0.onAnswer(pic.send_frame(cmd0)) == 0)
            {
                res.Answer = true;
                var fw = cmd0.Version;
                res.Firmware = fw;
                if ((fw & 0xffff0000) == 0xDEBF0000)                    /// debug firmware 0xDEBF1234, firmware number got from the last 2 bytes
                {
                    res.Firmware = fw & 0xffff;
                    res.DebugFW = true;
                }
            }
            // This runs even when the version query failed, so markers then record firmware 0.
            setMarkers_firmware(marker, res.Firmware);

            if (progress != null)
            {
                progress.Text = null;
                progress.Step = (uint)2;
            }
            readParams.readSize = 12;

            // The read size depends on firmware: 0x000F0000 (masked to 0xF0000) and 20 both give
            // 16 bytes, while 19 and 0x000E0000 stay at 12.
            if ((res.Firmware & 0xFF0000) >= 0xF0000 || (res.Firmware < 65536 && res.Firmware >= 20) )
            {
                readParams.readSize = 16;
            }
                                                                        /// Download the configuration version
            var cfg = CDeviceReader.Config(pic, 0, 16, readParams);
            if (cfg != null)
            {
                res.Answer = true;
                // The read bytes are placed at the start of a CDBLornerex-sized buffer so the
                // header parser can read version and name.
                CByteArray.Copy(cfg, buffer, 0);
                var hdr = new CDBLornerex(buffer);
                if (hdr != null)
                {
                    uint cfgVer = hdr.Version;
                    res.Configuration = cfgVer;
                    setMarkers_version(marker, cfgVer);
                    var name = hdr.Name;
                    res.FriendlyName = name;
                    setMarkers_name(marker, name);
                }
            }
            // The frame query is a fallback, used only when the read failed or gave version 0.
            if (res.Configuration == 0)
            {
                var cmd1 = new CFrameGetCfgVersion();
                if (cmd1.onAnswer(pic.send_frame(cmd1)) == 0)
                {
                    res.Answer = true;
                    var fw = res.Firmware;
                    if(fw <= 13 && fw > 10 && (cmd1.Version & 0xFF) == 0x14)
                    {
                        var ver = cmd1.Version;
						// This reverses the byte order of the answer, e.g. 0x11223314 becomes
						// 0x14332211. It applies only for firmware 11 to 13 when the low byte is
						// 0x14.
						res.Configuration = ((ver & 0xFF0000) | (ver >> 16)) >> 8 | ( (ver <<16) | (ver & 0xFF00) )<< 8;
                    }
                    else
                    {
                        res.Configuration = cmd1.Version;
                    }
                    setMarkers_version(marker, res.Configuration);
                }
            }
            
            if (progress != null)
            {
                progress.Text = null;
                progress.Step = (uint)3;
            }

                                                                        /// Download the friendly name if
            if (res.FriendlyName == null)
            {
                var cmd2 = new CFrameFriendlyName();
                if (cmd2.onAnswer(pic.send_frame(cmd2)) == 0)
                {
                    res.Answer = true;
                    var name = cmd2.Ascii;
                    res.FriendlyName = name;
                    setMarkers_name(marker, name);
                }
            }

            if (progress != null)
            {
                progress.Text = null;
                progress.Step = (uint)4;
            }
            
            uint step = 5;
            bool found = false;
            
            // Outside full mode, the markers gathered so far are tried first; if they give a
            // single device, the port query and port-string read are skipped.
            if (res.Answer && !full)                                    /// Optimize the number of request if CVersion is not asked in full mode
            {
                var devsBError = findBestDevices(marker);
                res.Devices = devsBError;
                found = devsBError.Length == 1;                          /// Successfull !
            }

            if (!found)
            {
                                                                    /// Download the acquired port
                var cmd3 = new CFrameGetOutputPort();
                if (cmd3.onAnswer(pic.send_frame(cmd3)) == 0)
                {
                    res.Answer = true;
                    // Group holds the port as a one-hot bit: port 2 gives Group 4.
                    res.Group = 1 << cmd3.Port;
                    res.Port = (byte)cmd3.Port;
                }

                if (progress != null)
                {
                    progress.Text = null;
                    progress.Step = (uint)5;
                }
                // Records that the port query ran, so the final progress step is 6 rather than 5.
                step = 6;

                if (res.Answer)
                {
                    var devs = findBestDevices(marker);
                    res.Devices = devs;
                    found = devs.Length == 1;                            /// Successfull. A single device pattern has been acquired !
                }

                if (!found)
                {
                                                                         /// Retrieve ports strings
                    cfg = CDeviceReader.Config(pic, 32, 4, readParams);
                    if (cfg != null)
                    {
                        res.Answer = true;
                        // Placing the read at offset 32 of the buffer lets CDBLornerex parse the
                        // port strings at their usual position.
                        CByteArray.Copy(cfg, buffer, 32);
                        setMarkers_ports(marker, new CDBLornerex(buffer));
                    }
                }
            }

            if (progress != null)
            {
                progress.Text = null;
                progress.Step = (uint)step;
            }

            // If no query answered, the result has an empty device list and the OS evaluation is
            // skipped.
            if (!res.Answer)
            {
                res.Devices = new CDevice[] {};
                MessageBox.Show("No device answering");
                return res;
            }
            
            byte os = 0;

            // Several candidates are reduced to one using the top byte of the configuration
            // version.
            var devices = findBestDevice(marker, res.Configuration);
            res.Devices = devices;

            // Each device is stamped with the runtime firmware and configuration, and an ENTROPIC
            // device that reported firmware 0 gets 7, the same default Feature uses. res.Os ends
            // as the last device's OS.
            for (int i = 0; i < res.Devices.Length; i++)
            {
                res.Devices[i].RuntimeFw = res.Firmware;
                res.Devices[i].RuntimeCfg = res.Configuration;

                var dev = res.Devices[i];
                res.Os = dev.Os;
                if (res.Os == OS.ENTROPIC &&
                    res.Firmware == 0)
                {
                    dev.RuntimeFw = 7;
                }
                os |= (byte)res.Os;
            }

            var i_os = os;
            var count = 0;
            // This counts the set bits in the OR of all device OS values. A result other than
            // exactly one bit, including when there are no devices, resets Os to UNKNOWN.
            if (i_os != 0)
            {

                do
                {
                    count += (i_os & 1);
                    i_os >>= 1;
                } while (i_os != 0);
            }

            if (count != 1)                                                 /// Not exactly one OS detected : FAIL !
                res.Os = OS.UNKNOWN;

            return res;
        }
        else
        {
            MessageBox.Show("The programmer does not seem to be properly powered\nPlease check the power supply");
            return res;
        }
    }

    public byte[] dump(CPic pic, CProgress.CAtom progress)
    {
        var readParams = new CDeviceReader.Params();
        readParams.Progress = progress;

        // Only DevicePowered is checked here, not LNB power as in probe.
        if (!pic.DevicePowered)
        {
            MessageBox.Show("The programmer does not seem to be properly powered\nPlease check the power supply");
            return null;
        }
        // Reads the whole configuration image of CDBLornerex.Size bytes, reporting progress
        // through readParams.
        return CDeviceReader.Config(pic, 0, CDBLornerex.Size, readParams);       /// Copy read data to the device structure
    }

    public CVersion.Probe load(CfgFileData cfgFileData)
    {
        if (cfgFileData == null)
            return null;
        var marker = new UInt32[130];
        // The file's data and dlnb are passed on together with a fresh zeroed marker array.
        return load(cfgFileData.data, marker, cfgFileData.dlnb);
    }

    public CVersion.Probe load(byte[] db)
    {
        var marker = new UInt32[130];
        return load(db, marker, (DLNB)null);
    }

    public CVersion.Probe load(CPic pic, CProgress.CAtom progress)
    {
        // A full probe must find exactly one device. Otherwise the result is null with no message,
        // and a wrong-length read shows a message before returning null.
        var res = probe(pic, progress, true);
        if (res != null && res.Answer)
        {
            var devs = res.Devices;
            if (devs.Length == 1)
            {
                var dev = devs[0];
                var readParams = new CDeviceReader.Params();
                readParams.Progress = progress;
                // The read granularity comes from the identified device rather than from the
                // firmware rule used in probe.
                readParams.readSize = (int)dev.readSize();

                var data = CDeviceReader.Config(pic, 0, CDBLornerex.Size, readParams);
                if (data != null && data.Length == CDBLornerex.Size)
                {
                    var db = new CDBLornerex(data);
                    dev.RuntimeDB = db;
                    // The parsed database and its input LO settings are attached to the device
                    // before the probe result is returned.
                    dev.LOFs = db.Input;
                    return res;
                }
                MessageBox.Show("Command not supported by this device.");
                return null;
            }
        }
        return null;
    }

    public CVersion.Probe load(String filename)
    {
        if (filename == null)
            return null;

        // Extensions are matched case-insensitively; any other extension, or a null name, returns
        // null.
        if (filename.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase))       /// Text
            return load(m_loader.load_txt(filename));

        if (filename.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase))       /// Binary
        {
            var buffer = m_loader.load_bin(filename);
            var marker = new uint[130];
            return load(buffer, marker, (DLNB)null);
        }

        if (filename.EndsWith(".dsq", StringComparison.InvariantCultureIgnoreCase))
        {
            var buffer = m_loader.load_dsq(filename);
            var marker = new uint[130];
            return load(buffer, marker, (DLNB)null);
        }
        return null;
    }

    /// <summary>
    /// For each .txt in path whose data is exactly CDBLornerex.Size bytes, it writes a .bin into
    /// the OEM-named subfolder and appends a record to serialize. It then writes cfg.bin holding a
    /// CRC32 of all records, their total length and the records themselves. Any exception shows
    /// "Operation failed" and abandons the rest.
    /// </summary>
    public void generatUpdate(string path)
    {
        var serialize = new CByteArray(0);
        try
        {
            var dirI = new DirectoryInfo(path);
            if (!dirI.Exists)
            {
                return;
            }
            // Without an UPDATE_FOLDER entry in the OEM resources nothing is written.
            var name = (string)m_oem.GetObject("UPDATE_FOLDER");
            if (name == null)
            {
                return;
            }
            // A single Update object is reused, with its fields overwritten and serialized again
            // for each file.
            var update = new Update();

            path = path + "\\" + name;
            DirectoryInfo dirO = new DirectoryInfo(path);
            // Deleting an existing output folder first stops .bin files from earlier runs being
            // left beside the new index.
            if (dirO.Exists)
                dirO.Delete(true);

            dirI.CreateSubdirectory(name);

            var files = dirI.GetFiles("*.txt");
            for (int i = 0; i < files.Length; ++i)
            {
                var file = files[i];
                var cfg = m_loader.load_txt(file.FullName);
                // The last three characters are replaced, so "a.txt" becomes "a.bin".
                update.File = file.Name.Substring(0, file.Name.Length - 3) + "bin";
                if (cfg == null) continue;
                var data = cfg.data;

                if (data == null)
                    continue;
                if (data.Length != CDBLornerex.Size)
                    continue;

                var db = new CDBLornerex(data);
                if (db == null) continue;

                update.CRC32 = db.CRC32;
                update.Version = db.Version;
                update.Name = db.Name;
                serialize.PushBack(update.serialize());
                var firmwareFolderPath = path + "\\" + update.File;

                db.ToBinFile(null, firmwareFolderPath);
            }

            var ser = new CSerializer();
            // cfg.bin starts with the CRC32 of the concatenated records, then their byte count,
            // then the records, in that order.
            ser.put(Module1.crc32((byte[])serialize));
            ser.put((uint)serialize.Length);
            ser.append((byte[])serialize);

            var output = new BinaryWriter(File.Open(path + "\\cfg.bin", FileMode.Create));
            output.Write((byte[])ser);
            output.Close();
        }
        catch (Exception)
        {
            MessageBox.Show("Operation failed");
            return;
        }

    }

    /// <summary>
    /// Returns at most one device. When there are several candidates, it picks the first whose Item
    /// is the default for hardware byte version &gt;&gt; 24 (e.g. 0x05xxxxxx gives 5), and
    /// otherwise the first candidate.
    /// </summary>
    private CDevice[] findBestDevice(uint[] marker, uint version)
    {
        var devs = findBestDevices(marker);
        if (devs.Length > 1)
        {
            byte hardware = (byte)(version >> 24);
            var best = devs[0];
            for (int i = 0; i < devs.Length; i++)
            {
                if (Module1.IsDefaultDeviceForHardware((ushort)devs[i].Item, hardware))
                {
                    best = devs[i];
                    break;
                }
            }
            devs = new CDevice[] { best };
        }
        return devs;
    }
}
