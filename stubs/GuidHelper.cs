// Stand-in for the IDE (ElreVia): its guid helper.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PELTELOR.ElreVia.Utilities
{
  public static class GuidHelper
  {
    /// <summary>
    /// A name-based guid: SHA-1 over both guids and the name, with the version (5) and variant
    /// bits set, so equal inputs give equal guids.
    /// </summary>
    public static Guid CreateNameBasedGuid(Guid gdNamespace1, Guid gdNamespace2, string sName)
    {
      byte[] input = gdNamespace1.ToByteArray().Concat(gdNamespace2.ToByteArray()).Concat(Encoding.UTF8.GetBytes(sName)).ToArray();
      byte[] hash;
      using (SHA1 sha1 = SHA1.Create())
      {
        hash = sha1.ComputeHash(input);
      }
      byte[] bytes = hash.Take(16).ToArray();
      bytes[7] = (byte)((bytes[7] & 0x0F) | 0x50);
      bytes[8] = (byte)((bytes[8] & 0x3F) | 0x80);
      return new Guid(bytes);
    }
  }
}
