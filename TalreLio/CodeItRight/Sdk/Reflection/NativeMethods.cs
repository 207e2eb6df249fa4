using System;
using System.IO;
using System.Security.Cryptography;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	/// <summary>
	/// Key generation for signing assemblies.
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// Writes a new strong-name key pair of the given size (in bits) to the file, in the .snk
		/// format (the key pair blob).
		/// </summary>
		public static void GenerateKey(int keySize, string filePath)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize))
			{
				File.WriteAllBytes(filePath, rsa.ExportCspBlob(true));
			}
		}
	}
}
