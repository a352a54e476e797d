/*
 * Chains the blocks of a wrapped block cipher. On encryption each input block is XORed with the
 * previous ciphertext block, or the IV at first, before it is encrypted; on decryption each
 * decrypted block is XORed with the previous ciphertext. chainBlock carries that previous block
 * between calls, so blocks must arrive in order, and Reset or Initialize restarts the chain from
 * the IV. Initialize takes the IV from CipherParameters and passes its inner parameters on to the
 * wrapped cipher.
 */
using System;

internal sealed class CipherFeedbackMode : IBlockCipher
{
    public CipherFeedbackMode(IBlockCipher cipher)
    {
        this.cipher = cipher;
        this.blockSize = cipher.GetBlockSize();
        this.iv = new byte[this.blockSize];
        this.chainBlock = new byte[this.blockSize];
        this.nextChainBlock = new byte[this.blockSize];
    }
    public IBlockCipher GetInnerTransform()
    {
        return this.cipher;
    }
    public void Initialize(bool encrypting, IBinaryContainer parameters)
    {
        this.encrypting = encrypting;
        // Without CipherParameters the IV stays as it was, which is all zero right after
        // construction.
        if (parameters is CipherParameters)
        {
            CipherParameters withIv = (CipherParameters)parameters;
            byte[] ivBytes = withIv.GetIV();
            // The IV must be exactly one block long, the size of chainBlock.
            if (ivBytes.Length != this.blockSize)
            {
                throw new ArgumentException(StringTable.Get(-598187513));
            }
            Array.Copy(ivBytes, 0, this.iv, 0, ivBytes.Length);
            parameters = withIv.GetParameters();
        }
        // Reset runs before the inner Initialize so that the chain restarts from the IV just
        // copied.
        this.Reset();
        this.cipher.Initialize(this.encrypting, parameters);
    }
    public string AlgorithmName
    {
        get
        {
            return this.cipher.AlgorithmName + StringTable.Get(-598187303);
        }
    }
    public bool IsPartialBlockOkay
    {
        get
        {
            return false;
        }
    }
    public int GetBlockSize()
    {
        return this.cipher.GetBlockSize();
    }
    public int TransformBlock(byte[] input, int inOff, byte[] output, int outOff)
    {
        if (false == this.encrypting)
        {
            return this.DecryptBlock(input, inOff, output, outOff);
        }
        else
        {
            return this.EncryptBlock(input, inOff, output, outOff);
        }
    }
    public void Reset()
    {
        Array.Copy(this.iv, 0, this.chainBlock, 0, this.iv.Length);
        Array.Clear(this.nextChainBlock, 0, this.nextChainBlock.Length);
        this.cipher.Reset();
    }
    private int EncryptBlock(byte[] input, int inOff, byte[] output, int outOff)
    {
        if (inOff + this.blockSize > input.Length)
        {
            throw new DataLengthException(StringTable.Get(-598187400));
        }
        for (int n = 0; n < this.blockSize; ++n)
        {
            this.chainBlock[n] ^= input[inOff + n];
        }
        // chainBlock now holds the plaintext XORed with the previous ciphertext; the ciphertext
        // then becomes the next chain value, e.g. C1 = E(P1 ^ IV), then C2 = E(P2 ^ C1).
        int length = this.cipher.TransformBlock(this.chainBlock, 0, output, outOff);
        System.Array.Copy(output, outOff, this.chainBlock, 0, this.chainBlock.Length);
        return length;
    }
    private int DecryptBlock(byte[] input, int inOff, byte[] output, int outOff)
    {
        if (inOff + this.blockSize > input.Length)
        {
            throw new DataLengthException(StringTable.Get(-598187400));
        }
        // The ciphertext is saved before decrypting because output may be the same array as input,
        // as in the in-place flush of BufferedBlockTransform; it becomes the next chain value.
        System.Array.Copy(input, inOff, this.nextChainBlock, 0, this.blockSize);
        int length = this.cipher.TransformBlock(input, inOff, output, outOff);
        for (int n = 0; n < this.blockSize; ++n)
        {
            output[outOff + n] ^= this.chainBlock[n];
        }
        // Swapping the arrays avoids an allocation; the old chain array is overwritten on the next
        // call.
        byte[] temp = this.chainBlock;
        this.chainBlock = this.nextChainBlock;
        this.nextChainBlock = temp;
        return length;
    }
    private byte[] iv;
    private byte[] chainBlock;
    private byte[] nextChainBlock;
    private int blockSize;
    private IBlockCipher cipher;
    private bool encrypting;
}
