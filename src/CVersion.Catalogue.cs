using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

/// <summary>
/// The device catalogue and the matching of a device, file or image against it. The catalogue is
/// devices.ini beside the program: [CATALOGUE] devices = the items in index order, products = the
/// edition's product mask (bit i = index i); one [item] section per device with class (ENTROPIC,
/// BROADCOM or MXLLORNEREX), type (LNB or SWITCH), firmware and configuration (production
/// versions), legacy (legacy output mask), lof and lof_wideband (input LOs A low,high,B low,high)
/// and default (yes when it is the default item of its hardware byte). The default configuration
/// of item N is the string DB_N of the program's resources, in the configuration text format.
/// </summary>
public partial class CVersion
{
    private byte[][] m_defaults;
    private string[] m_names;
    private CDevConfig.INPUT[] m_inputs;

    private CVersion()
    {
        m_LOFsMap = new Dictionary<uint, LOFs>();
        m_baseItemsMap = new Dictionary<UInt16, UInt16>();
        m_loader = new CLoader();
        Assembly assembly = Assembly.GetExecutingAssembly();
        m_resources = new ResourceManager("UCIIP.generic", assembly);
        m_oem = new ResourceManager("UCIIP.axing", assembly);
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        m_crcMap = new CDbMapFile(Path.Combine(folder, "dbmap.txt"));

        var ini = new CIniFile(Path.Combine(folder, "devices.ini"));
        var catalogue = ini["[CATALOGUE]"];
        string[] items = catalogue != null && catalogue.ContainsKey("devices") ? CStringConverter.splitComma(catalogue["devices"]) : new string[0];
        m_productMask = catalogue != null && catalogue.ContainsKey("products") ? (uint)number(catalogue["products"]) : 0;
        m_devices = new CDevice[items.Length];
        m_defaults = new byte[items.Length][];
        m_names = new string[items.Length];
        m_inputs = new CDevConfig.INPUT[items.Length];
        m_count = items.Length;
        for (int i = 0; i < items.Length; i++)
        {
            var entry = ini["[" + items[i].Trim() + "]"];
            if (entry != null)
                m_devices[i] = create(i, int.Parse(items[i].Trim()), entry);
        }
        ini.close();
    }

    private static long number(string text)
    {
        text = text.Trim();
        if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            return long.Parse(text.Substring(2), NumberStyles.HexNumber);
        return long.Parse(text);
    }

    private static LOFs lofs(string text)
    {
        string[] v = CStringConverter.splitComma(text);
        var res = new LOFs();
        res.loA.low = ushort.Parse(v[0]);
        res.loA.hi = ushort.Parse(v[1]);
        res.loB.low = ushort.Parse(v[2]);
        res.loB.hi = ushort.Parse(v[3]);
        return res;
    }

    private CDevice create(int index, int item, Dictionary<string, string> entry)
    {
        var os = (OS)Enum.Parse(typeof(OS), entry["class"]);
        var type = (CDevice.TYPE)Enum.Parse(typeof(CDevice.TYPE), entry["type"]);
        uint fw = (uint)number(entry["firmware"]);
        uint cfg = (uint)number(entry["configuration"]);
        CDevice dev;
        switch (os)
        {
            case OS.ENTROPIC: dev = new CDevEntropic(type, item, fw, cfg); break;
            case OS.BROADCOM: dev = new CDevBroadcom(type, item, fw, cfg); break;
            case OS.MXLLORNEREX: dev = new CDevMxlLornerex(type, item, fw, cfg); break;
            default: return null;
        }
        if (entry.ContainsKey("legacy"))
            dev.LegacyMask = (int)number(entry["legacy"]);
        if (entry.ContainsKey("lof"))
            m_LOFsMap[cfg & 0xFFFFFF00] = lofs(entry["lof"]);
        if (entry.ContainsKey("lof_wideband"))
            m_LOFsMap[(cfg & 0xFFFFFF00) + 1] = lofs(entry["lof_wideband"]);
        if (entry.ContainsKey("default") && entry["default"] == "yes")
            Module1.DefaultItems[(byte)(cfg >> 24)] = (ushort)item;
        m_defaults[index] = m_loader.load_db(m_resources.GetString("DB_" + item));
        if (m_defaults[index] != null)
        {
            var db = new CDBLornerex(m_defaults[index]);
            m_names[index] = db.Name;
            m_inputs[index] = db.getInput();
        }
        m_devices[index] = dev;
        setDefault(dev);
        return dev;
    }

    /// <summary>Gives a catalogue device its default configuration again.</summary>
    public void setDefault(CDevice dev)
    {
        int index = Array.IndexOf(m_devices, dev);
        if (index < 0 || m_defaults[index] == null)
            return;
        var db = new CDBLornerex(m_defaults[index]);
        dev.RuntimeFw = 0;
        dev.RuntimeDB = db;
        dev.LOFs = db.Input;
    }

    /// <summary>Hardware byte of a configuration version; the chip offsets 20..23 of a multi-chip item count as 20.</summary>
    internal static uint hardware(uint cfg)
    {
        uint hw = cfg >> 24;
        return (hw >= 20 && hw <= 23) ? 20 : hw;
    }

    /// <summary>Same numbering of firmware versions: a.b.c.d, 0x..xx0000 style, or a plain number.</summary>
    public static bool sameFirmwareFamily(uint a, uint b)
    {
        Func<uint, int> family = v => v >= 0x1000000 ? 3 : v >= 0x10000 ? 2 : 1;
        return family(a) == family(b);
    }

    /// <summary>Text after version= in a configuration file: the catalogue item of that configuration.</summary>
    public static string Description(uint cfgVer)
    {
        CVersion v = Instance();
        CDevice best = null;
        foreach (CDevice dev in v.m_devices)
        {
            if (dev == null) continue;
            if ((dev.ProdCfg >> 8) == (cfgVer >> 8))
                return "Item " + dev;
            if (best == null && hardware(dev.ProdCfg) == hardware(cfgVer))
                best = dev;
        }
        return best != null ? "Item " + best : "";
    }

    /// <summary>Whether a configuration of runtimeCfg can be converted for a device of prodCfg: same hardware.</summary>
    public static bool isCompatibleDevice(uint runtimeCfg, uint prodCfg)
    {
        return hardware(runtimeCfg) == hardware(prodCfg);
    }

    private void setMarkers_firmware(uint[] marker, uint fw)
    {
        if (fw == 0) return;
        for (int i = 0; i < m_devices.Length; i++)
            if (m_devices[i] != null && sameFirmwareFamily(m_devices[i].ProdFw, fw))
                marker[i] += 1;
    }

    private void setMarkers_version(uint[] marker, uint cfg)
    {
        if (cfg == 0) return;
        for (int i = 0; i < m_devices.Length; i++)
        {
            if (m_devices[i] == null || hardware(m_devices[i].ProdCfg) != hardware(cfg)) continue;
            marker[i] += 2;
            if ((m_devices[i].ProdCfg & 0x00FFFF00) == (cfg & 0x00FFFF00))
                marker[i] += 1;
        }
    }

    private void setMarkers_name(uint[] marker, string name)
    {
        if (string.IsNullOrEmpty(name)) return;
        for (int i = 0; i < m_devices.Length; i++)
            if (m_devices[i] != null && m_names[i] == name.Trim())
                marker[i] += 4;
    }

    private void setMarkers_ports(uint[] marker, CDBLornerex db)
    {
        CDevConfig.INPUT input = db.getInput();
        if (input == CDevConfig.INPUT.UNKNOWN) return;
        for (int i = 0; i < m_devices.Length; i++)
            if (m_devices[i] != null && m_inputs[i] == input)
                marker[i] += 1;
    }

    /// <summary>The devices with the highest non-zero score; empty when nothing scored.</summary>
    private CDevice[] findBestDevices(uint[] marker)
    {
        uint best = 0;
        for (int i = 0; i < m_devices.Length; i++)
            if (m_devices[i] != null && marker[i] > best)
                best = marker[i];
        var devices = new CDeviceList(0);
        if (best != 0)
            for (int i = 0; i < m_devices.Length; i++)
                if (m_devices[i] != null && marker[i] == best)
                    devices.PushBack(m_devices[i]);
        return devices;
    }

    /// <summary>
    /// Finds the device of a configuration image read from a file or the programmer, and gives it
    /// that configuration when exactly one device fits. Null when the image has the wrong size.
    /// </summary>
    public CVersion.Probe load(byte[] db, uint[] marker, DLNB dlnb)
    {
        if (db == null || db.Length != CDBLornerex.Size)
            return null;
        var hdr = dlnb == null ? new CDBLornerex(db) : new CDBLornerex(db, dlnb);
        var res = new Probe();
        res.Configuration = hdr.Version;
        res.FriendlyName = hdr.Name;
        setMarkers_version(marker, hdr.Version);
        setMarkers_name(marker, hdr.Name);
        setMarkers_ports(marker, hdr);
        res.Devices = findBestDevice(marker, hdr.Version);
        if (res.Devices.Length == 1)
        {
            var dev = res.Devices[0];
            res.Os = dev.Os;
            dev.RuntimeCfg = hdr.Version;
            dev.RuntimeDB = hdr;
            dev.LOFs = hdr.Input;
        }
        return res;
    }
}
