/*
 * Mirrors the native GUID memory layout for interop. It converts implicitly to System.Guid, which
 * ToString uses for formatting.
 */
using System;
using System.Runtime.InteropServices;

namespace LiveSupport.olelib
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct UUID
    {
        public int Data1;
        public short Data2;
        public short Data3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;
        /// <summary>
        /// Data4 must hold at least eight bytes. In a default-initialised struct it is null, so
        /// this conversion throws.
        /// </summary>
        public static implicit operator Guid(UUID uuid)
        {
            return new Guid(uuid.Data1, uuid.Data2, uuid.Data3,
                uuid.Data4[0], uuid.Data4[1], uuid.Data4[2], uuid.Data4[3],
                uuid.Data4[4], uuid.Data4[5], uuid.Data4[6], uuid.Data4[7]);
        }
        public override string ToString()
        {
            Guid g = this;
            return g.ToString();
        }
    }
}
