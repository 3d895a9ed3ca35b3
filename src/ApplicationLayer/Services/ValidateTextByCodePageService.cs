/*
 * Checks that every character of a text can be encoded in the code page fixed at construction.
 * Characters that cannot be encoded are collected, and a FormatException is thrown listing each
 * distinct one once, separated by spaces. An empty string passes, and a null string fails in
 * ToCharArray.
 */
using Owen.ExternalInterfaces.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    public sealed class ValidateTextByCodePageService : IValidateTextByCodePageService
    {
        private readonly int _codePage;

        internal ValidateTextByCodePageService(int codePage)
        {
            _codePage = codePage;
        }

        public void Validate(string text)
        {
            List<char> badChars = new List<char>();

            // The exception fallback makes an unencodable character throw instead of being
            // silently replaced, which is what lets the loop detect it.
            var encoder = Encoding.GetEncoding(_codePage,
                new EncoderExceptionFallback(), new DecoderExceptionFallback());

            // Encoding one character at a time pinpoints exactly which characters fail instead of
            // only reporting that the whole string does.
            foreach (char ch in text.ToCharArray())
            {
                try
                {
                    encoder.GetBytes(new[] { ch });
                }
                catch (EncoderFallbackException)
                {
                    badChars.Add(ch);
                }
            }

            if (badChars.Count > 0)
                throw new FormatException(string.Format(Resources.WrongSymbols,
                    string.Join(" ", badChars.Distinct())));
        }
    }
}
