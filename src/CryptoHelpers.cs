/*
 * Helpers for sensitive data. One wraps an embedded resource in a read-only holder that owns its
 * bytes. One encrypts a string's UTF-8 bytes with key material read from a resource stream. One
 * overwrites a non-interned string's characters in place through a pinned handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

internal static class CryptoHelpers
{
 public static WeakPair CreateProtectedPayload(string name)
 {
  byte[] data = ResourceLoader2.ReadResource(name);
  // A missing resource yields null rather than an empty holder.
  if (data == null)
  {
   return null;
  }

  return new WeakPair
  {
   holder = new Holder
   {
    Data = data,
    OwnsData = true,
    IsReadOnly = true
   }
  };
 }

 public static byte[] EncryptString(string text)
 {
  if (text == null)
  {
   return null;
  }

  // Empty input returns an empty array without reading key material.
  if (text.Length == 0)
  {
   return new byte[0];
  }

  byte[] plain = Encoding.UTF8.GetBytes(text);
  byte[] encrypted = BlockTransform2.TransformBytes(plain, TransformSettings.GetDefault(), GetKeyMaterial);
  // The plain bytes are cleared once the transform has produced its output.
  Array.Clear(plain, 0, plain.Length);
  return encrypted;
 }

 public static void ZeroStringMemory(string text)
 {
  // Interned strings are shared by all code that uses the same literal, so they are left
  // untouched.
  if (string.IsInterned(text) != null)
  {
   return;
  }

  GCHandle handle = default(GCHandle);
  try
  {
   handle = GCHandle.Alloc(text, GCHandleType.Pinned);
   nint address = handle.AddrOfPinnedObject();
   bool is32Bit = IntPtr.Size == 4;
   int byteCount = text.Length * 2;
   int offset = 0;
   // Pointer-sized zero words are written first, then any leftover bytes two at a time. For
   // example, 5 characters are 10 bytes, so a 64-bit process makes one 8-byte write and then one
   // 2-byte write.
   int wordCount = byteCount / IntPtr.Size;
   for (int i = 0; i < wordCount; i++)
   {
    if (is32Bit)
    {
     Marshal.WriteInt32(address, offset, 0);
    }
    else
    {
     Marshal.WriteInt64(address, offset, 0L);
    }

    offset += IntPtr.Size;
   }

   for (; offset < byteCount; offset += 2)
   {
    Marshal.WriteInt16(address, offset, 0);
   }

   handle.Free();
  }
  catch (Exception)
  {
   // Any exception is swallowed; the handle is freed only if it was pinned.
   if (handle.IsAllocated)
   {
    handle.Free();
   }
  }
 }

 /// <summary>
 /// Passed to TransformBytes as a delegate rather than read up front.
 /// </summary>
 private static byte[] GetKeyMaterial()
 {
  return (byte[])ResourceLoader.GetContext().ReadObject(ResourceLoader.GetResourceStream(), "RESOURCE_PASSWORD_PLACEHOLDER", (object[])null);
 }
}
