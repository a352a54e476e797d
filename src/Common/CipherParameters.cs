using System;

/// <summary>
/// Key parameters together with the initialisation vector of a chaining mode.
/// </summary>
internal sealed class CipherParameters : IBinaryContainer
{
    private readonly IBinaryContainer parameters;
    private readonly byte[] iv;

    public CipherParameters(IBinaryContainer parameters, byte[] iv)
    {
        if (iv == null)
        {
            throw new ArgumentNullException(nameof(iv));
        }
        this.parameters = parameters;
        this.iv = (byte[])iv.Clone();
    }

    public byte[] GetIV()
    {
        return (byte[])this.iv.Clone();
    }

    public IBinaryContainer GetParameters()
    {
        return this.parameters;
    }
}
