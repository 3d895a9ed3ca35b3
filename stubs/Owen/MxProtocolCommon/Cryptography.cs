// Stand-in for the maker's framework: sealing of device files and the checksums of the protocol (Owen.MxProtocolCommon.Cryptography).
using System.Security.Cryptography;
using System.Text;

namespace Owen.MxProtocolCommon.Cryptography
{
    /// <summary>Seals and opens the contents of device files with a password.</summary>
    public interface ICrypter
    {
        byte[] Encrypt(byte[] data, string password);

        byte[] Decrypt(byte[] data, string password);
    }

    /// <summary>
    /// DES with a key and vector from the MD5 of the password; the plain text carries its CRC-32 first, so that
    /// opening with a wrong password fails with <see cref="CryptographicException"/>.
    /// </summary>
    public sealed class MxDesCrypter : ICrypter
    {
        private static readonly CrcGenerator Crc = new(0x04C11DB7, 0xFFFFFFFF);

        public byte[] Encrypt(byte[] data, string password)
        {
            var plain = BitConverter.GetBytes(Crc.Compute(data)).Concat(data).ToArray();
            using var des = Create(password);
            using var encryptor = des.CreateEncryptor();
            return encryptor.TransformFinalBlock(plain, 0, plain.Length);
        }

        public byte[] Decrypt(byte[] data, string password)
        {
            if (data.Length == 0) return data;
            using var des = Create(password);
            using var decryptor = des.CreateDecryptor();
            var plain = decryptor.TransformFinalBlock(data, 0, data.Length);
            if (plain.Length < 4) throw new CryptographicException("The file is damaged or the password is wrong.");
            var content = plain.Skip(4).ToArray();
            if (BitConverter.ToUInt32(plain, 0) != Crc.Compute(content)) throw new CryptographicException("The password is wrong.");
            return content;
        }

        private static DES Create(string password)
        {
            using var md5 = MD5.Create();
            var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty));
            var des = DES.Create();
            des.Key = hash.Take(8).ToArray();
            des.IV = hash.Skip(8).Take(8).ToArray();
            des.Padding = PaddingMode.PKCS7;
            return des;
        }
    }

    /// <summary>Table-driven CRC-32 with the given (non-reflected) polynomial and initial value.</summary>
    public sealed class CrcGenerator
    {
        private readonly uint[] _table = new uint[256];
        private readonly uint _initial;

        public CrcGenerator(uint polynomial, uint initial)
        {
            _initial = initial;
            for (uint i = 0; i < 256; i++)
            {
                var crc = i << 24;
                for (var bit = 0; bit < 8; bit++) crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ polynomial : crc << 1;
                _table[i] = crc;
            }
        }

        public uint Compute(byte[] data)
        {
            var crc = _initial;
            foreach (var b in data) crc = (crc << 8) ^ _table[((crc >> 24) ^ b) & 0xFF];
            return crc;
        }
    }
}
