/*
 * Wraps a DES, Triple DES or AES algorithm for string and stream encryption, and adds a SHA-1 hex
 * digest. Key and IV are kept as Base64 strings and decoded onto the algorithm on every Encrypt or
 * Decrypt call. Encryption returns Base64 text or raw bytes, while decryption hands back a
 * StreamReader over a CryptoStream in the chosen text encoding. Null or empty input, key or IV
 * give an empty string or null instead of an exception.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BririDor;
#pragma warning disable CA2211 // Campos não constantes só podem ser visíveis não podem ser visiveis

namespace ZALNERO.Atlas.Tools
{
    public class SymmCrypto
    {
        private readonly SymmetricAlgorithm mobjCryptoService;
        private static readonly Encoding DefaultEncoding = Encoding.UTF8;

        /// <summary>
        /// Key sizes are in bits and are read from the first legal size range only.
        /// </summary>
        public int MaxKey
        {
            get { return mobjCryptoService.LegalKeySizes[0].MaxSize; }
        }

        public int MinKey
        {
            get { return mobjCryptoService.LegalKeySizes[0].MinSize; }
        }

        public int KeySkipSize
        {
            get { return mobjCryptoService.LegalKeySizes[0].SkipSize; }
        }

        private string strKey = "";
        private string strIV = "";
        private readonly Encoding encodingUsed = DefaultEncoding;

        public enum SymmProvEnum
        {
            DES3, DES, AES
        }

        /// <summary>
        /// An enum value outside the three cases leaves the algorithm null, and later calls on this
        /// instance then throw.
        /// </summary>
        public SymmCrypto(SymmProvEnum netSelected, string keyName, string ivName, Encoding encoding)
        {
            encodingUsed = encoding;

            switch (netSelected)
            {
                case SymmProvEnum.DES:
                    mobjCryptoService = new DESCryptoServiceProvider();
                    break;
                case SymmProvEnum.AES:
                    mobjCryptoService = new AesCryptoServiceProvider();
                    break;
                case SymmProvEnum.DES3:
                    mobjCryptoService = new TripleDESCryptoServiceProvider();
                    break;
            }

            // Both strings must be Base64, because Encrypt and Decrypt decode them with
            // Convert.FromBase64String.
            strKey = keyName;
            strIV = ivName;
        }

        public SymmCrypto(SymmProvEnum netSelected, string keyName, string ivName) :
            this(netSelected, keyName, ivName, DefaultEncoding)
        {
        }

        /// <summary>
        /// Key and IV strings stay empty here, so Encrypt and Decrypt on this instance return an
        /// empty string or null.
        /// </summary>
        public SymmCrypto(SymmetricAlgorithm serviceProvider)
        {
            mobjCryptoService = serviceProvider;
        }

        public byte[] GetLegalKey(string currentKey)
        {
            string legalKey;
            if (mobjCryptoService.LegalKeySizes.Length > 0 || currentKey.Length * 8 < mobjCryptoService.LegalKeySizes[0].MinSize)
            {
                int legalSize = mobjCryptoService.LegalKeySizes[0].MinSize;
                int skipSize = mobjCryptoService.LegalKeySizes[0].SkipSize;

                // Steps up from the minimum size until the key fits; for AES (minimum 128, skip
                // 64), a 20-character key is 160 bits, so the size goes 128 then 192.
                while (currentKey.Length * 8 > legalSize)
                {
                    if (skipSize > 0)
                    {
                        legalSize += skipSize;
                    }
                    else
                    {
                        // A zero skip size means there is only one legal length, so a longer key
                        // cannot be fitted.
                        throw new InvalidDataException("Key to large, maximum: " + mobjCryptoService.LegalKeySizes[0].MaxSize + " bit.");
                    }
                }
                // Pads with spaces to the chosen size; in the AES example, 192 / 8 gives 24
                // characters, so four spaces are added.
                legalKey = currentKey.PadRight(legalSize / 8, ' ');
            }
            else
            {
                if (currentKey.Length == 0)
                {
                    throw new InvalidDataException("Key too small, should be minimum : " + mobjCryptoService.LegalKeySizes[0].MinSize + " bit.");
                }

                legalKey = currentKey;
            }

            // One byte a character, as the sizes above count eight bits a character.
            return Encoding.ASCII.GetBytes(legalKey);
        }

        public string Encrypt(string source)
        {
            if (source == null || strKey == null || strIV == null)
            {
                // Null and empty cases return an empty string rather than throwing.
                return "";
            }

            if (source.Length == 0 || strKey.Length == 0 || strIV.Length == 0)
            {
                return "";
            }

            byte[] byIn = encodingUsed.GetBytes(source);
            byte[] byOut = Encrypt(byIn);

            // return the resulting string from the encrypton
            return System.Convert.ToBase64String(byOut, 0, byOut.Length);
        }

        public byte[] Encrypt(byte[] byteIn)
        {
            MemoryStream ms = new MemoryStream(byteIn);
            if (strKey == null || strIV == null)
            {
                return null;
            }

            if (ms.Length == 0 || strKey.Length == 0 || strIV.Length == 0)
            {
                return null;
            }

            MemoryStream outFs = new MemoryStream();

            // Key and IV are decoded and set on each call, so the shared algorithm object encrypts
            // with this instance's values.
            mobjCryptoService.Key = System.Convert.FromBase64String(strKey);

            mobjCryptoService.IV = System.Convert.FromBase64String(strIV);

            ICryptoTransform transform = mobjCryptoService.CreateEncryptor();

            CryptoStream cs = new CryptoStream(outFs, transform, CryptoStreamMode.Write);

            int data;
            // Feeds the plain bytes one at a time into the encryptor; FlushFinalBlock then writes
            // the padded last block.
            while ((data = ms.ReadByte()) != -1)
            {
                cs.WriteByte((byte)data);
            }

            cs.FlushFinalBlock();

            // GetBuffer can return an array longer than the data written, so only Length bytes are
            // copied out.
            byte[] value = outFs.GetBuffer();
            var length = (int)outFs.Length;
            var bytesOut = new byte[length];
            System.Buffer.BlockCopy(value, 0, bytesOut, 0, length);
            cs.Dispose();
            transform.Dispose();
            return bytesOut;
        }

        public string Decrypt(string source)
        {
            if (source == null || strKey == null || strIV == null)
            {
                return "";
            }

            if (source.Length == 0 || strKey.Length == 0 || strIV.Length == 0)
            {
                return "";
            }
            // conver the source string to a byte array
            byte[] byIn = System.Convert.FromBase64String(source);
            MemoryStream ms = new MemoryStream(byIn, 0, byIn.Length);
            // Disposing the reader closes the CryptoStream and the memory stream under it.
            using (var reader = Decrypt(ms))
            {
                return reader.ReadToEnd();
            }
        }
        /// <summary>
        /// The caller owns the returned reader. Decryption happens lazily as the reader is read, so
        /// a wrong key or bad padding shows up when reading, not here.
        /// </summary>
        public StreamReader Decrypt(Stream file)
        {
            if (file == null || strKey == null || strIV == null)
            {
                return null;
            }

            // Reading Length requires a stream that supports it, such as a seekable one.
            if (file.Length == 0 || strKey.Length == 0 || strIV.Length == 0)
            {
                return null;
            }

            mobjCryptoService.Key = System.Convert.FromBase64String(strKey);

            mobjCryptoService.IV = System.Convert.FromBase64String(strIV);

            ICryptoTransform transform = mobjCryptoService.CreateDecryptor();
            var cs = new CryptoStream(file, transform, CryptoStreamMode.Read);

            var srDecrypt = new StreamReader(cs, encodingUsed);
            return srDecrypt;
        }

        /// <summary>
        /// Hashes the ASCII bytes, so any non-ASCII character becomes '?' before hashing; the
        /// result is 20 bytes written as 40 lowercase hex characters.
        /// </summary>
        public static string Hash(string text)
        {
            SHA1 shaM = new SHA1Cng();
            shaM.ComputeHash(Encoding.ASCII.GetBytes(text));

            byte[] result = shaM.Hash;

            StringBuilder strB = new StringBuilder();

            foreach (byte t in result)
            {
                strB.Append(t.ToString("x2"));
            }

            return strB.ToString();
        }
    }
}
