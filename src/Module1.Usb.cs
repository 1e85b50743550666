using System;
using System.Runtime.InteropServices;
using MpUsbApi;

/// <summary>
/// The USB library calls the programmer code makes, and the programmer's bootloader. Bootloader
/// commands use the programmer's packet (C5 5A N command… CHK): 76 version, 65 erase,
/// 77 aH aM aL data… write, 72 aH aM aL n read, 78 leave; erase and write answer one status byte,
/// 0 for done.
/// </summary>
public static unsafe partial class Module1
{
    /// <summary>Device-change notification handle; never registered under Mono.</summary>
    public static void* deviceNotification;

    public static bool UnregisterDeviceNotification(void* handle)
    {
        return true;
    }

    public static void delete(mpUsbApiDll* api)
    {
        Api.Delete(api);
    }

    public static void FreeLibrary(HINSTANCE__* library)
    {
        Api.FreeLibrary(library);
    }

    public static void freeBuffer(byte* buffer)
    {
        if (buffer != null) Marshal.FreeHGlobal((IntPtr)buffer);
    }

    /// <summary>Checksum of a programmer packet: the 8-bit sum of its first count bytes.</summary>
    public static byte packetChecksum(byte* buffer, byte count)
    {
        byte sum = 0;
        for (int i = 0; i < count; i++) sum += buffer[i];
        return sum;
    }

    private struct Bootloader
    {
        public HINSTANCE__* dll;
        public mpUsbApiDll* api;
        public void* read;
        public void* write;
    }

    private static Bootloader* s_bootloader;

    /// <summary>The bootloader handle.</summary>
    public static void* bootloaderHandle()
    {
        if (s_bootloader == null)
        {
            s_bootloader = (Bootloader*)Marshal.AllocHGlobal(sizeof(Bootloader));
            s_bootloader->dll = null;
            s_bootloader->api = null;
            s_bootloader->read = s_bootloader->write = (void*)new IntPtr(-1);
        }
        return s_bootloader;
    }

    /// <summary>Opens the bootloader; false while the programmer has not entered it.</summary>
    public static bool openBootloader(void* handle)
    {
        Bootloader* b = (Bootloader*)handle;
        void* invalid = (void*)new IntPtr(-1);
        if (b->api == null)
        {
            b->dll = Api.LoadLibrary("mpusbapi.dll");
            b->api = Api.Create(b->dll);
            if (b->api == null) return false;
        }
        if (Api.GetDeviceCount(b->api, CMicroChip.BOOT_VID_PID) == 0) return false;
        b->write = Api.Open(b->api, 0, CMicroChip.BOOT_VID_PID, CMicroChip.PIPE, Api.MP_WRITE);
        b->read = Api.Open(b->api, 0, CMicroChip.BOOT_VID_PID, CMicroChip.PIPE, Api.MP_READ);
        return b->write != invalid && b->read != invalid;
    }

    /// <summary>Leaves the bootloader, which starts the programmer firmware again.</summary>
    public static void closeBootloader(void* handle)
    {
        Bootloader* b = (Bootloader*)handle;
        void* invalid = (void*)new IntPtr(-1);
        if (b->write != invalid) bootloaderCommand(handle, new byte[] { 0x78 }, false);
        if (b->write != invalid) Api.Close(b->api, b->write);
        if (b->read != invalid) Api.Close(b->api, b->read);
        b->read = b->write = invalid;
    }

    public static ushort bootloaderVersion(void* handle)
    {
        byte[] version = bootloaderCommand(handle, new byte[] { 0x76 }, true);
        return (ushort)(version != null && version.Length == 2 ? version[0] | version[1] << 8 : 0);
    }

    /// <summary>Sends one bootloader command; with reply, returns the answer's data or null.</summary>
    public static byte[] bootloaderCommand(void* handle, byte[] command, bool reply)
    {
        Bootloader* b = (Bootloader*)handle;
        if (b->write == (void*)new IntPtr(-1)) return null;
        byte[] packet = CMicroChip.packet(command);
        uint n;
        fixed (byte* p = packet)
            if (Api.Write(b->api, b->write, p, (uint)packet.Length, &n, 1000) != Api.SUCCESS) return null;
        if (!reply) return new byte[0];
        byte* buffer = stackalloc byte[CMicroChip.PACKET_SIZE];
        if (Api.Read(b->api, b->read, buffer, (uint)CMicroChip.PACKET_SIZE, &n, 2000) != Api.SUCCESS || n == 0 || buffer[0] + 1 > n)
            return null;
        var data = new byte[buffer[0]];
        for (int i = 0; i < data.Length; i++) data[i] = buffer[i + 1];
        return data;
    }
}
