/*
 * Captured signature bytes, the format string that describes them, and a status code.
 */
using System.Diagnostics.CodeAnalysis;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class SignatureDto
    {
        public byte[] SignatureData { get; set; }

        public string SignatureFormat { get; set; }

        public SignatureStatusCodeDto SignatureStatusCode { get; set; }

        public SignatureDto()
        {
        }
    }
}
