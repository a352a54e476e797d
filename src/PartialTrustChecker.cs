/*
 * Decides once, in the static constructor, whether the assembly declares
 * AllowPartiallyTrustedCallers, and caches that answer for IsPartiallyTrusted.
 */
using System;
using System.Reflection;
using System.Security;
#nullable disable annotations

/// <summary>Класс для проверки того, что сборка может быть вызвана из частично-доверенного кода</summary>
internal static class PartialTrustChecker
{
 private static readonly bool partialTrust;
 static PartialTrustChecker()
 {
  PartialTrustChecker.partialTrust = PartialTrustChecker.DetectPartialTrust();
 }

 private static bool DetectPartialTrust()
 {
  bool result;
  try
  {
   // Runtimes older than version 4 always report false.
   if (Environment.Version.Major < 4)
   {
    result = false;
   }
   else
   {
    Assembly assembly = typeof(PartialTrustChecker).Assembly;
    Assembly assembly2 = typeof(SecurityCriticalAttribute).Assembly;
    bool flag = false;
    foreach (object obj in assembly.GetCustomAttributes(false))
    {
     if (obj is AllowPartiallyTrustedCallersAttribute)
     {
      flag = true;
     }
     else
     {
      Type type = obj.GetType();
      // An attribute defined in the same assembly as SecurityCriticalAttribute, whose full name
      // matches a stored string and whose property byte is not 2, makes the check return false at
      // once, even if AllowPartiallyTrustedCallers was already seen.
      if (!(type.Assembly != assembly2) && StringTable.Get(-598184281).Equals(type.FullName, StringComparison.Ordinal) && (byte)type.GetProperty(StringTable.Get(-598184622)).GetValue(obj, null) != 2)
      {
       return false;
      }
     }
    }

    result = flag;
   }
  }
  catch
  {
   // Any reflection failure, including a missing property, yields false.
   result = false;
  }

  return result;
 }

 public static bool IsPartiallyTrusted()
 {
  return PartialTrustChecker.partialTrust;
 }
}
