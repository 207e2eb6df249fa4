using System;
using System.Collections;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace TalreLio.CodeItRight.Gui.Licensing
{
	/// <summary>
	/// Hashing and machine data the licence provider reads.
	/// </summary>
	internal static class Cryptograph
	{
		/// <summary>
		/// The MD5 hashes of serials the provider refuses; none ship with the program, so the list is empty.
		/// </summary>
		public static ArrayList GetMD5CollectionArray()
		{
			return new ArrayList();
		}

		/// <summary>
		/// The MD5 hash of the UTF-8 text, as upper-case hexadecimal.
		/// </summary>
		public static string HashString(string text)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
				return BitConverter.ToString(hash).Replace("-", string.Empty);
			}
		}

		/// <summary>
		/// The address of the first network adapter that has one, as hexadecimal; empty when there is none.
		/// </summary>
		public static string GetMAC()
		{
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				string address = adapter.GetPhysicalAddress().ToString();
				if (address.Length > 0)
				{
					return address;
				}
			}
			return string.Empty;
		}
	}
}
