/*
 * Hashes a string with MD5 and formats the 16-byte digest as 32 lowercase hex characters.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public class Encryption
{
	public static string Encrypt(string password)
	{
		MD5 md5 = new MD5CryptoServiceProvider();
		// ASCIIEncoding.UTF8 resolves to the inherited static Encoding.UTF8, so the input is
		// encoded as UTF-8, not ASCII.
		byte[] data = ASCIIEncoding.UTF8.GetBytes(password);
		data = md5.ComputeHash(data);
		StringBuilder sb = new StringBuilder();
		foreach (byte b in data)
		{
			// "x2" writes each byte as exactly two digits, for example 10 becomes "0a".
			sb.Append(b.ToString("x2").ToLower());
		}
		return sb.ToString();
	}

	public static void OutputTest(string password)
	{
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] data = ASCIIEncoding.UTF8.GetBytes(password);
		data = md5.ComputeHash(data);
		StringBuilder sb = new StringBuilder();
		foreach (byte b in data)
		{
			sb.Append(b.ToString("x2").ToLower());
		}
	}
}
