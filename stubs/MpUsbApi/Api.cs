// Stand-in for the programmer box's USB library (MPUSB style). The library, the box and the device
// behind it cannot be had here: these calls reach the emulated programmer in Programmer.cs.
using System;
using System.Runtime.InteropServices;

namespace MpUsbApi
{
    /// <summary>Opaque handle of the loaded library.</summary>
    public struct HINSTANCE__ { public int id; }

    /// <summary>Opaque handle of the library's API object.</summary>
    public struct mpUsbApiDll { public int id; }

    public static unsafe class Api
    {
        public const uint MP_WRITE = 0;
        public const uint MP_READ = 1;
        public const int SUCCESS = 1;
        public const int FAIL = 0;
        public const uint VERSION = 0x01000200;

        public static HINSTANCE__* LoadLibrary(string name)
        {
            var h = (HINSTANCE__*)Marshal.AllocHGlobal(sizeof(HINSTANCE__));
            h->id = 1;
            return h;
        }

        public static int FreeLibrary(HINSTANCE__* h)
        {
            if (h != null) Marshal.FreeHGlobal((IntPtr)h);
            return SUCCESS;
        }

        public static mpUsbApiDll* Create(HINSTANCE__* h)
        {
            if (h == null) return null;
            var api = (mpUsbApiDll*)Marshal.AllocHGlobal(sizeof(mpUsbApiDll));
            api->id = 1;
            return api;
        }

        public static void Delete(mpUsbApiDll* api)
        {
            if (api != null) Marshal.FreeHGlobal((IntPtr)api);
        }

        public static uint GetDLLVersion(mpUsbApiDll* api)
        {
            return api != null ? VERSION : 0;
        }

        /// <summary>Number of attached boxes answering to vidPid (the box or its bootloader).</summary>
        public static uint GetDeviceCount(mpUsbApiDll* api, string vidPid)
        {
            return api != null && Programmer.Instance.Answers(vidPid) ? 1u : 0u;
        }

        /// <summary>Opens one pipe; (void*)-1 when the box is not there.</summary>
        public static void* Open(mpUsbApiDll* api, uint instance, string vidPid, string endpoint, uint direction)
        {
            if (api == null || instance != 0 || !Programmer.Instance.Answers(vidPid))
                return (void*)new IntPtr(-1);
            return (void*)new IntPtr(direction == MP_READ ? 2 : 1);
        }

        public static int Read(mpUsbApiDll* api, void* handle, byte* data, uint len, uint* got, uint timeoutMs)
        {
            *got = 0;
            if (api == null || handle != (void*)new IntPtr(2)) return FAIL;
            byte[] packet = Programmer.Instance.Read(timeoutMs);
            if (packet == null) return FAIL;
            uint n = Math.Min(len, (uint)packet.Length);
            for (int i = 0; i < n; i++) data[i] = packet[i];
            *got = n;
            return SUCCESS;
        }

        public static int Write(mpUsbApiDll* api, void* handle, byte* data, uint len, uint* sent, uint timeoutMs)
        {
            *sent = 0;
            if (api == null || handle != (void*)new IntPtr(1)) return FAIL;
            var packet = new byte[len];
            for (int i = 0; i < len; i++) packet[i] = data[i];
            if (!Programmer.Instance.Write(packet)) return FAIL;
            *sent = len;
            return SUCCESS;
        }

        public static int Close(mpUsbApiDll* api, void* handle)
        {
            return api != null ? SUCCESS : FAIL;
        }
    }
}
