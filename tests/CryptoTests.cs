using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

public class CryptoTests
{
    private static readonly byte[] AesKey = Enumerable.Range(1, 16).Select(i => (byte)(i * 7)).ToArray();
    private static readonly byte[] AesIv = Enumerable.Range(1, 16).Select(i => (byte)(200 - i)).ToArray();

    private static byte[] Bytes(int count, int seed)
    {
        return Enumerable.Range(0, count).Select(i => (byte)(i * 31 + seed)).ToArray();
    }

    [Fact]
    public void XorStreamMasksWhatItWritesAndReadsItBackFromAnyPosition()
    {
        byte[] plain = Bytes(300, 5);
        var store = new MemoryStream();
        var stream = new XorStream(store, 12345);
        stream.Write(plain, 0, plain.Length);

        Assert.NotEqual(plain, store.ToArray());
        stream.Position = 0;
        byte[] all = new byte[plain.Length];
        Assert.Equal(plain.Length, stream.Read(all, 0, all.Length));
        Assert.Equal(plain, all);

        stream.Seek2(257, 0);
        byte[] tail = new byte[10];
        stream.Read(tail, 0, tail.Length);
        Assert.Equal(plain.Skip(257).Take(10).ToArray(), tail);
    }

    [Fact]
    public void FramedDecoderReadsAFrameBackThroughAStream()
    {
        byte[] payload = Encoding.UTF8.GetBytes("Invoice 2024/117, total 1 234,50");
        var decoder = new FramedDecoder(AesKey, 0x0102030405060708L);
        byte[] frame = new byte[CipherBase.DecLenFromBlockLen(payload.Length)];
        BinaryPrimitives.WriteInt32LittleEndian(frame, payload.Length);
        Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
        byte[] encrypted = decoder.Transform(frame, true);
        Assert.Equal(0, frame.Length % 16);
        Assert.NotEqual(frame, encrypted);

        var stream = new XorStream(new MemoryStream(), 77);
        stream.Write(encrypted, 0, encrypted.Length);
        stream.Position = 0;

        Assert.Equal(payload, decoder.ReadFrame(stream, ReadOptions.None));
        Assert.Equal(payload, decoder.StripLengthPrefix(encrypted));
    }

    [Fact]
    public void HmacCoreMatchesHmacSha1ForShortAndLongKeys()
    {
        byte[] message = Encoding.ASCII.GetBytes("what do ya want for nothing?");
        foreach (byte[] key in new[] { Encoding.ASCII.GetBytes("Jefe"), Bytes(100, 3) })
        {
            var hmac = new HmacCore();
            hmac.Initialize(key);
            byte[] expected = HMACSHA1.HashData(key, message);
            for (int round = 0; round < 2; round++)
            {
                byte[] mac = new byte[hmac.GetHashSize()];
                hmac.Update(message, 0, message.Length);
                hmac.Finish(mac, 0);
                Assert.Equal(expected, mac);
            }
        }
    }

    [Fact]
    public void KeyDerivationIsPbkdf2WithHmacSha1()
    {
        // RFC 6070: P = "password", S = "salt", c = 2, dkLen = 20
        byte[] rfc = new KeyDerivation(Encoding.ASCII.GetBytes("password"), Encoding.ASCII.GetBytes("salt"), 2).GetBytes(20);
        Assert.Equal(Convert.FromHexString("ea6c014dc72d6f8ccd1ed92ace1d41f0d8de8957"), rfc);

        byte[] password = Bytes(90, 1);
        byte[] salt = Bytes(13, 2);
        byte[] derived = new KeyDerivation(password, salt, 50).GetBytes(45);
        Assert.Equal(Rfc2898DeriveBytes.Pbkdf2(password, salt, 50, HashAlgorithmName.SHA1, 45), derived);
        Assert.Throws<ArgumentException>(() => new KeyDerivation(password, salt, 0));
    }

    [Fact]
    public void SymmetricCipherRoundTripsAndIsAesCbc()
    {
        byte[] plain = Bytes(53, 9);
        using (var cipher = new SymmetricCipher())
        {
            cipher.SetKey(AesKey);
            cipher.SetIv(AesIv);
            cipher.SetPadding(PaddingChoice.Pkcs7);
            byte[] encrypted;
            using (BlockTransform encryptor = cipher.CreateEncryptor())
            {
                encrypted = encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = AesKey;
                Assert.Equal(aes.EncryptCbc(plain, AesIv, PaddingMode.PKCS7), encrypted);
            }
            using (BlockTransform decryptor = cipher.CreateDecryptor())
            {
                Assert.Equal(plain, decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length));
            }
        }
    }

    [Fact]
    public void ManagedCbcWithPkcs7MatchesAesAndDecryptsPieceByPiece()
    {
        byte[] plain = Bytes(70, 4);
        var parameters = new CipherParameters(new ByteBuffer(AesKey), AesIv);
        var encryptor = new PaddedCipherTransform(new CipherFeedbackMode(new BlockCipherEngine()), new Pkcs7Padding());
        encryptor.Configure(true, parameters);
        byte[] encrypted = encryptor.TransformFinal(plain);
        using (Aes aes = Aes.Create())
        {
            aes.Key = AesKey;
            Assert.Equal(aes.EncryptCbc(plain, AesIv, PaddingMode.PKCS7), encrypted);
        }

        var decryptor = new PaddedCipherTransform(new CipherFeedbackMode(new BlockCipherEngine()), new Pkcs7Padding());
        decryptor.Configure(false, parameters);
        var output = new MemoryStream();
        int offset = 0;
        foreach (int size in new[] { 5, 27, 16, 32 })
        {
            byte[] piece = decryptor.TransformBlock(encrypted, offset, size);
            if (piece != null)
            {
                output.Write(piece, 0, piece.Length);
            }
            offset += size;
        }
        byte[] last = decryptor.TransformFinal();
        output.Write(last, 0, last.Length);
        Assert.Equal(plain, output.ToArray());

        encrypted[encrypted.Length - 1] ^= 0x55;
        Assert.Throws<ArgumentException>(() => decryptor.TransformFinal(encrypted));
    }

    [Fact]
    public void UnpaddedTransformRefusesAPartialLastBlock()
    {
        var transform = new BufferedBlockTransform(new CipherFeedbackMode(new BlockCipherEngine()));
        transform.Configure(true, new CipherParameters(new ByteBuffer(AesKey), AesIv));
        Assert.Equal(32, transform.TransformFinal(Bytes(32, 1)).Length);
        Assert.Throws<DataLengthException>(() => transform.TransformFinal(Bytes(20, 1)));
    }

    [Fact]
    public void TeaCipherMatchesTheReferenceBlockTea()
    {
        byte[] data = Enumerable.Range(1, 12).Select(i => (byte)i).ToArray();
        byte[] key = Convert.FromHexString("1032547698badcfe0123456789abcdef");
        TeaCipher.Encrypt(data, 0, data.Length, key);
        Assert.Equal(Convert.FromHexString("751c140046628b3ac0fea516"), data);
        Assert.Throws<ArgumentException>(() => TeaCipher.Encrypt(new byte[6], 0, 6, key));
    }

    [Fact]
    public void CryptoHelperOutputDecryptsWithRsaPkcs1ToTheTeaEncryptedPaddedData()
    {
        using (RSA rsa = RSA.Create(1024))
        {
            RSAParameters p = rsa.ExportParameters(false);
            var keyPair = new KeyPair(false, new KeyMaterial(p.Modulus), new KeyMaterial(p.Exponent));
            var cipher = new PaddedBlockCipher(new FallbackCipherEngine(true, keyPair));
            byte[] data = Bytes(150, 6);
            byte[] key = Bytes(16, 8);

            byte[] encrypted = CryptoHelper.EncryptBytes(data, key, cipher, RandomNumberGenerator.Create());

            int blockSize = cipher.GetInputBlockSize();
            Assert.Equal(117, blockSize);
            Assert.Equal(2 * 128, encrypted.Length);
            var decrypted = new MemoryStream();
            for (int i = 0; i < 2; i++)
            {
                byte[] block = rsa.Decrypt(encrypted.AsSpan(i * 128, 128).ToArray(), RSAEncryptionPadding.Pkcs1);
                decrypted.Write(block, 0, block.Length);
            }
            byte[] expected = new byte[2 * blockSize];
            Buffer.BlockCopy(new KeyDerivation(data, key, 1).GetBytes(blockSize), 0, expected, blockSize, blockSize);
            Buffer.BlockCopy(data, 0, expected, 0, data.Length);
            TeaCipher.Encrypt(expected, 0, expected.Length / 4 * 4, key);
            Assert.Equal(expected, decrypted.ToArray());
        }
    }

    [Fact]
    public void Ascii85DecodesZeroGroupsAndAShortLastGroup()
    {
        Assert.Equal(Encoding.ASCII.GetBytes("Hello, W\0\0\0\0xy"), Ascii85Codec.Decode("87cURD_*#4zG^0"));
        Assert.ThrowsAny<Exception>(() => Ascii85Codec.Decode("87cURD_*#4zG"));
    }

    [Fact]
    public void Base64ExtensionsRoundTrip()
    {
        string text = "Számla – 2024";
        string encoded = Encoding.UTF8.EncodeBase64(text);
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)), encoded);
        Assert.Equal(text, Encoding.UTF8.DecodeBase64(encoded));
    }
    private static byte[] KeysChain()
    {
        return new byte[] { 7, 2, 15, 0, 11, 4, 9, 13, 1, 6, 14, 3, 10, 5, 12, 8, 2, 0, 3, 1 };
    }

    [Fact]
    public void BlockTransform2RoundTripsBytesAndPrimitiveArrays()
    {
        var schedule = new KeySchedule(0x01234567u, 0x89abcdefu, 0xdeadbeefu, 0x0badf00du);
        byte[] plain = Bytes(39, 3);
        byte[] mixed = BlockTransform2.TransformBytes(plain, schedule, KeysChain);
        Assert.NotEqual(plain, mixed);
        Assert.Equal(plain, BlockTransform2.TransformArray<byte>(mixed, 0, schedule, KeysChain, false));

        int[] numbers = { 1, -2, 300000, int.MaxValue, 42 };
        byte[] mixedNumbers = BlockTransform2.TransformBytes(numbers, schedule, KeysChain);
        Assert.Equal(numbers, BlockTransform2.TransformArray<int>(mixedNumbers, 0, schedule, KeysChain, true));

        int[] padded = BlockTransform2.TransformArray<int>(BlockTransform2.TransformBytes(Bytes(6, 1), schedule, KeysChain), 0, schedule, KeysChain, false);
        Assert.Equal(2, padded.Length);
        Assert.Equal(Bytes(6, 1), BitConverter.GetBytes(padded[0]).Concat(BitConverter.GetBytes(padded[1])).Take(6));
    }

    [Fact]
    public void SecureTextValueKeepsEachByteAndFillsGapsWithZero()
    {
        using (var value = new SecureTextValue())
        {
            byte first = 255;
            byte later = 0;
            value.WriteAt(0, ref first);
            later = 17;
            value.WriteAt(3, ref later);
            Assert.Equal(4, value.Length);
            value.ReadAt(0, out byte read0);
            value.ReadAt(2, out byte read2);
            value.ReadAt(3, out byte read3);
            Assert.Equal(new byte[] { 255, 0, 17 }, new[] { read0, read2, read3 });
            Assert.Throws<ArgumentOutOfRangeException>(() => value.ReadAt(4, out byte _));
        }
    }
    [Fact]
    public void CryptoHelpersProtectsAStringThatThisRunCanReadBack()
    {
        string text = "user=admin;pass=Tr0ub4dor&3;db=records";
        byte[] protectedBytes = CryptoHelpers.EncryptString(text);
        Assert.NotEqual(Encoding.UTF8.GetBytes(text), protectedBytes);

        Func<byte[]> chain = () => (byte[])ResourceLoader.GetContext().ReadObject(ResourceLoader.GetResourceStream(), "RESOURCE_PASSWORD_PLACEHOLDER", null);
        byte[] plain = BlockTransform2.TransformArray<byte>(protectedBytes, 0, TransformSettings.GetDefault(), chain, false);
        Assert.Equal(text, Encoding.UTF8.GetString(plain));
        Assert.Equal(new byte[0], CryptoHelpers.EncryptString(string.Empty));
    }
}
