/*
 * Encrypts and decrypts using the stored mode, padding, key and IV. CreateEncryptor and
 * CreateDecryptor prefer a SymmetricAlgorithm created by reflection from an assembly looked up by
 * name. When that cannot be created, they build a managed CipherFeedbackMode and BlockCipherEngine
 * chain instead. Changing any setting raises settingsChanged, so the cached algorithm is
 * reconfigured on the next transform. The key and IV should be set before a transform is created.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;

internal sealed class SymmetricCipher : IDisposable
{
  private CipherModeChoice mode;
  private PaddingChoice padding;
  private byte[] key;
  private byte[] iv;
  /// <summary>
  /// This field is shared across instances. Holding the marker type means the lookup has run
  /// without finding a type, while a real type means new instances are created from it directly.
  /// </summary>
  private static volatile Type cachedAlgorithmType;
  private bool algorithmUnavailable;
  private bool settingsChanged;
  private SymmetricAlgorithm algorithm;

  /// <summary>
  /// Padding keeps its enum default value until SetPadding is called.
  /// </summary>
  public SymmetricCipher()
  {
    SetMode(CipherModeChoice.Cbc);
  }

  public void Dispose()
  {
    algorithm?.Dispose();
  }

  public CipherModeChoice GetMode()
  {
    return mode;
  }

  public void SetMode(CipherModeChoice value)
  {
    if (mode == value)
      return;
    mode = value;
    settingsChanged = true;
  }

  public PaddingChoice GetPadding()
  {
    return padding;
  }

  public void SetPadding(PaddingChoice value)
  {
    if (padding == value)
      return;
    padding = value;
    settingsChanged = true;
  }

  public byte[] GetKey()
  {
    return key;
  }

  /// <summary>
  /// The array reference itself is stored. The flag is raised even when the same array is passed
  /// again.
  /// </summary>
  public void SetKey(byte[] value)
  {
    key = value;
    settingsChanged = true;
  }

  public byte[] GetIv()
  {
    return iv;
  }

  public void SetIv(byte[] value)
  {
    iv = value;
    settingsChanged = true;
  }

  private static SymmetricAlgorithm CreateAlgorithm()
  {
    if (cachedAlgorithmType != null)
      return cachedAlgorithmType == typeof (CipherProviderMarker) ? null : Activator.CreateInstance(cachedAlgorithmType) as SymmetricAlgorithm;
    // The marker is set before the attempt, so a failed load is not retried by later calls.
    cachedAlgorithmType = typeof (CipherProviderMarker);
    Assembly assembly = null;
    try
    {
      assembly = Assembly.Load(StringTable.Get(-598186558));
    }
    catch
    {
    }
    // A failed assembly load is swallowed, and null tells the caller to fall back.
    if (assembly == null)
      return null;
    try
    {
      Type type = assembly.GetType(StringTable.Get(-598186583));
      if (type != null)
      {
        SymmetricAlgorithm instance = Activator.CreateInstance(type) as SymmetricAlgorithm;
        cachedAlgorithmType = type;
        return instance;
      }
    }
    catch
    {
    }
    try
    {
      // The second type name is tried only when the first is missing or fails to instantiate;
      // whichever succeeds is cached.
      Type type = assembly.GetType(StringTable.Get(-598186923));
      if (type != null)
      {
        SymmetricAlgorithm instance = Activator.CreateInstance(type) as SymmetricAlgorithm;
        cachedAlgorithmType = type;
        return instance;
      }
    }
    catch
    {
    }
    return null;
  }

  private static CipherMode ToCipherMode(CipherModeChoice value)
  {
    // Only Cbc is mapped; any other mode throws.
    if (value == CipherModeChoice.Cbc)
      return CipherMode.CBC;
    throw new InvalidOperationException(StringTable.Get(-598187005));
  }

  private static PaddingMode ToPaddingMode(PaddingChoice value)
  {
    switch (value)
    {
      case PaddingChoice.None:
        return PaddingMode.None;
      case PaddingChoice.Pkcs7:
        return PaddingMode.PKCS7;
      default:
        throw new InvalidOperationException(StringTable.Get(-598186972));
    }
  }

  public BlockTransform CreateEncryptor()
  {
    return CreateTransform(true);
  }

  public BlockTransform CreateDecryptor()
  {
    return CreateTransform(false);
  }

  private BlockTransform CreateTransform(bool encrypt)
  {
    if (!algorithmUnavailable)
    {
      // Reconfiguration also happens on first creation, because a new algorithm has none of the
      // stored settings.
      bool reconfigure = settingsChanged || algorithm == null;
      if (algorithm == null)
      {
        algorithm = SymmetricCipher.CreateAlgorithm();
        if (algorithm == null)
          algorithmUnavailable = true;
      }
      if (algorithm != null)
      {
        if (reconfigure)
        {
          algorithm.Key = GetKey();
          algorithm.IV = GetIv();
          algorithm.Mode = SymmetricCipher.ToCipherMode(GetMode());
          algorithm.Padding = SymmetricCipher.ToPaddingMode(GetPadding());
        }
        return new TransformAdapter(encrypt ? algorithm.CreateEncryptor() : algorithm.CreateDecryptor());
      }
    }
    CipherFeedbackMode cipher = new CipherFeedbackMode(new BlockCipherEngine());
    BufferedBlockTransform transform;
    // A padding wrapper is used only when padding is requested; otherwise the cipher is buffered
    // without padding.
    if (GetPadding() != PaddingChoice.None)
    {
      PaddedCipherTransform paddedTransform = new PaddedCipherTransform(cipher, SymmetricCipher.CreatePadding(GetPadding()));
      transform = paddedTransform;
    }
    else
    {
      BufferedBlockTransform plainTransform = new BufferedBlockTransform(cipher);
      transform = plainTransform;
    }
    CipherParameters parameters = new CipherParameters(new ByteBuffer(GetKey()), GetIv());
    // The key is wrapped in a ByteBuffer alongside the IV, and the direction is fixed here.
    transform.Configure(encrypt, parameters);
    return new BufferedCipherAdapter(transform);
  }

  private static IPadding CreatePadding(PaddingChoice value)
  {
    switch (value)
    {
      case PaddingChoice.None:
        // CreateTransform only calls this after ruling out None.
        return null;
      case PaddingChoice.Pkcs7:
        return new Pkcs7Padding();
      default:
        throw new InvalidOperationException(StringTable.Get(-598186972));
    }
  }

  /// <summary>
  /// Used only as a sentinel value for cachedAlgorithmType.
  /// </summary>
  private sealed class CipherProviderMarker
  {
  }
}
