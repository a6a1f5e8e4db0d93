/*
 * Computes SHA-256 digests of an archiveable object's serialized bytes, a file's contents, a
 * string's UTF-16 bytes or a byte range. Each writes the data through a CryptoStream into a sink
 * that discards it, then reads the hash.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace CmnGeneral
{
	public static class HashCalculator
	{
		public static void CalculateHash( this IArchiveable archiveable, out byte[] hashValue, out long totalBytes )
		{
			using( SHA256 sha = SHA256.Create() )
			{
				// This sink only counts bytes, so its Length afterwards is the serialized size
				// returned in totalBytes.
				System.IO.Stream stream = new StreamNullWithSize();
				using( CryptoStream chash = new CryptoStream( stream, sha, CryptoStreamMode.Write ) )
				{
					Archive a = new Archive( chash, Archive.MODE.STORE );
					archiveable.Serialize( a );
				}

				// CryptoStream doesn't seem to actually finish the encyption until it writes all of the data, so
				// all of this has to be done after the CryptoStream is closed (outside the using block)...

				hashValue = sha.Hash;
				totalBytes = stream.Length;
			}
		}

		public static byte[] QuickHash( this System.IO.FileInfo file )
		{
			using( System.IO.FileStream input = file.Open( System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read ) )
			using( SHA256 sha = SHA256.Create() )
			{
				using( CryptoStream cout = new CryptoStream( System.IO.Stream.Null, sha, CryptoStreamMode.Write ) )
				{
					input.CopyTo( cout );
				}
				return sha.Hash;
			}
		}

		public static byte[] QuickHash( this string value )
		{
			// Encoding.Unicode is UTF-16LE, so "ab" hashes the four bytes 61 00 62 00, and the
			// result differs from a hash of the UTF-8 bytes.
			return QuickHash( Encoding.Unicode.GetBytes( value ) );
		}

		public static byte[] QuickHash( this byte[] data, int offset = 0, int count = -1 )
		{
			// A negative count means everything from offset to the end of the array.
			if( count < 0 )
				count = data.Length - offset;

			using( SHA256 sha = SHA256.Create() )
			{
				using( CryptoStream chash = new CryptoStream( System.IO.Stream.Null, sha, CryptoStreamMode.Write ) )
				{
					chash.Write( data, offset, count );
				}
				return sha.Hash;
			}
		}
	}
}
