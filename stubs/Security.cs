// Stand-in for the Dial.Security.Cryptography library: the MD5 hash of a text.
using System.Security.Cryptography;
using System.Text;

namespace Dial.Security.Cryptography
{
	public static class MD5Hash
	{
		/// <summary>
		/// The MD5 of the text's UTF-8 bytes, as lower-case hex.
		/// </summary>
		public static string ComputeHash(string text)
		{
			using (var md5 = MD5.Create())
			{
				var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
				var builder = new StringBuilder();
				foreach (var b in hash)
				{
					builder.Append(b.ToString("x2"));
				}
				return builder.ToString();
			}
		}
	}
}
