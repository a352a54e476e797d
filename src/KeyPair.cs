/*
 * Holds a flag with two required key materials, and declares Windows CNG calls in ncrypt.dll with
 * handle types that free their native objects. The signatures chain the calls:
 * NCryptOpenStorageProvider yields the ProviderHandle that NCryptImportKey needs, which yields the
 * KeyHandle that NCryptEncrypt takes. Each handle is released through NCryptFreeObject, and
 * ThrowIfFailed turns a returned status code into an exception.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;

internal sealed class KeyPair
{
    private readonly bool flag;
    private readonly KeyMaterial first;
    private readonly KeyMaterial second;

    /// <summary>
    /// Both key materials must be non-null; the flag has no check.
    /// </summary>
    public KeyPair(bool flag, KeyMaterial first, KeyMaterial second)
    {
        if (first == null)
        {
            throw new ArgumentNullException(StringTable.akd(-598183957));
        }
        if (second == null)
        {
            throw new ArgumentNullException(StringTable.akd(-598183943));
        }
        this.flag = flag;
        this.first = first;
        this.second = second;
    }

    public bool GetFlag()
    {
        return this.flag;
    }

    public KeyMaterial GetFirst()
    {
        return this.first;
    }

    public KeyMaterial GetSecond()
    {
        return this.second;
    }
}

internal static class NCryptNative
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr p0);

    [SecurityCritical]
    public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public KeyHandle() : base(true)
        {
        }

        /// <summary>
        /// Only a zero pointer counts as invalid here, so a handle of -1 would still be released.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                return this.handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Returning false when NCryptFreeObject gives a nonzero status tells the SafeHandle that
        /// release failed.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptNative.NCryptFreeObject(this.handle) == 0u;
        }
    }

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(KeyHandle p0, [MarshalAs(UnmanagedType.LPArray)] byte[] p1, int p2, IntPtr p3, [MarshalAs(UnmanagedType.LPArray)] byte[] p4, int p5, out int p6, int p7);

    /// <summary>
    /// CharSet.Unicode marshals the string argument as UTF-16.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(ProviderHandle p0, IntPtr p1, string p2, IntPtr p3, out KeyHandle p4, [MarshalAs(UnmanagedType.LPArray)] byte[] p5, int p6, uint p7);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out ProviderHandle p0, string p1, uint p2);

    /// <summary>
    /// Zero means success; any other status becomes an InvalidOperationException whose message is
    /// the code in decimal.
    /// </summary>
    public static void ThrowIfFailed(uint b)
    {
        if (b != 0u)
        {
            uint e = b;
            throw new InvalidOperationException(e.ToString());
        }
    }

    [SecurityCritical]
    public sealed class ProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public ProviderHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get
            {
                return this.handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptNative.NCryptFreeObject(this.handle) == 0u;
        }
    }

    public struct BufferDescriptor
    {
        public uint Version;
        public int Flags;
        public int Offset;
        public int Size;
        public int Count;
        public int Reserved;
    }
}
