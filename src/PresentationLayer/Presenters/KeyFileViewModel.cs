/*
 * Generates a random key shown as eight hex digits, then writes it as four bytes to a .olkey file
 * named after KeyFileName in a chosen directory, creating the directory if missing. KeyValue must
 * hold a hex string, from AutoGenerateKey or the setter, before SaveKeyFileToDirectory parses it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Security.Cryptography;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    public sealed class KeyFileViewModel : MVP.BaseViewModel
    {
        private string? _keyValue;
        private string? _keyFileName;

        public string KeyFileName
        {
            get { return _keyFileName!; }
            set { _keyFileName = value; }
        }

        public string KeyValue
        {
            get { return _keyValue!; }
            set { _keyValue = value; }
        }


        internal void AutoGenerateKey()
        {
            var bytes = new byte[4];
            using (var generator = RandomNumberGenerator.Create()) generator.GetBytes(bytes);
            // Masking the sign bit gives 0..int.MaxValue, and the modulo maps int.MaxValue to 0.
            // For example, the random int -5 (0xFFFFFFFB) becomes 0x7FFFFFFB, shown as "7ffffffb".
            _keyValue = ((BitConverter.ToInt32(bytes, 0) & int.MaxValue) % int.MaxValue).ToString("x8");
            OnPropertyChanged(() => KeyValue);
        }

        internal void SaveKeyFileToDirectory(string directory)
        {
            if (string.IsNullOrEmpty(_keyFileName)) throw new InvalidOperationException(Resources.KeyFileNotDefined);
            if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
            using FileStream file = File.OpenWrite(Path.Combine(directory, _keyFileName + ".olkey"));
            // AllowHexSpecifier accepts only hex digits with no 0x prefix. BitConverter writes the
            // bytes in the machine's byte order.
            var keyBytes = BitConverter.GetBytes(int.Parse(_keyValue!, NumberStyles.AllowHexSpecifier));
            file.Write(keyBytes, 0, keyBytes.Length);
        }
    }
}
