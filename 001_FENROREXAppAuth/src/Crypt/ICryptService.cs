using System;
namespace FENROREX.AppAuth.Crypt
{
	/// <summary>
	/// Interface for Crypt Services
	/// </summary>
	public interface ICryptService : IDisposable
	{
		/// <summary>
		/// Encrypt method
		/// </summary>
		/// <param name="buffer">Input data</param>
		/// <returns>Encrypted data</returns>
		byte[] Encrypt(byte[] buffer);

		/// <summary>
		/// Decrypt method
		/// </summary>
		/// <param name="buffer">Input data</param>
		/// <returns>Decrypted data</returns>
		byte[] Decrypt(byte[] buffer);
	}
}
