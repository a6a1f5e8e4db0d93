/*
 * Implements SHA-256 as an ICryptoTransform whose running state can be saved to JSON and restored,
 * so hashing can stop partway, be persisted and resume later. Bytes pass through TransformBlock
 * unchanged while SHA256Update collects them into 64-byte blocks and compresses each full block
 * with SHA256Transform. TransformFinalBlock pads the tail with SHA256Final and stores the 32-byte
 * digest for Hash. All state that hashing changes lives in m_State.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace CmnGeneral
{
	public class SHA256Persistable : ICryptoTransform
	{
		/// <summary>
		/// data holds the current partial block, and datalen counts its filled bytes, which stays
		/// between 0 and 63 between calls. bitlen is the bit count of compressed blocks as a low
		/// word then a high word. state holds the eight 32-bit hash words.
		/// </summary>
		protected struct SHA256_CTX
		{
			public byte[] data;
			public uint datalen;
			public uint[] bitlen;
			public uint[] state;
		}

		protected SHA256_CTX m_State;
		protected Int64 m_Total;
		protected byte[] m_Hash;

		/// <summary>
		/// Holds the 64 round constants, one added in each round of SHA256Transform.
		/// </summary>
		static private UInt32[] k =
		    {
			    0x428a2f98,0x71374491,0xb5c0fbcf,0xe9b5dba5,0x3956c25b,0x59f111f1,0x923f82a4,0xab1c5ed5,
			    0xd807aa98,0x12835b01,0x243185be,0x550c7dc3,0x72be5d74,0x80deb1fe,0x9bdc06a7,0xc19bf174,
			    0xe49b69c1,0xefbe4786,0x0fc19dc6,0x240ca1cc,0x2de92c6f,0x4a7484aa,0x5cb0a9dc,0x76f988da, 
			    0x983e5152,0xa831c66d,0xb00327c8,0xbf597fc7,0xc6e00bf3,0xd5a79147,0x06ca6351,0x14292967,
			    0x27b70a85,0x2e1b2138,0x4d2c6dfc,0x53380d13,0x650a7354,0x766a0abb,0x81c2c92e,0x92722c85,
			    0xa2bfe8a1,0xa81a664b,0xc24b8b70,0xc76c51a3,0xd192e819,0xd6990624,0xf40e3585,0x106aa070,
			    0x19a4c116,0x1e376c08,0x2748774c,0x34b0bcb5,0x391c0cb3,0x4ed8aa4a,0x5b9cca4f,0x682e6ff3,
			    0x748f82ee,0x78a5636f,0x84c87814,0x8cc70208,0x90befffa,0xa4506ceb,0xbef9a3f7,0xc67178f2
		    };

		#region Branchless math operations

		/// <summary>
		/// Adds c to a 64-bit count split into low word a and high word b. With a = 0xFFFFFE00 and
		/// c = 512, a exceeds 0xFFFFFFFF − 512, so b is incremented and a wraps to 0.
		/// </summary>
		private static void DBL_INT_ADD( ref UInt32 a, ref UInt32 b, UInt32 c )
		{
			if( a > 0xffffffff - c ) ++b;
			a += c;
		}

		static private UInt32 ROTLEFT( UInt32 a, byte b )
		{
			return ( ( ( a ) << ( b ) ) | ( ( a ) >> ( 32 - ( b ) ) ) );
		}

		static private UInt32 ROTRIGHT( UInt32 a, byte b )
		{
			return ( ( ( a ) >> ( b ) ) | ( ( a ) << ( 32 - ( b ) ) ) );
		}

		static private UInt32 CH( UInt32 x, UInt32 y, UInt32 z )
		{
			return ( ( ( x ) & ( y ) ) ^ ( ~( x ) & ( z ) ) );
		}

		static private UInt32 MAJ( UInt32 x, UInt32 y, UInt32 z )
		{
			return ( ( ( x ) & ( y ) ) ^ ( ( x ) & ( z ) ) ^ ( ( y ) & ( z ) ) );
		}

		static private UInt32 EP0( UInt32 x )
		{
			return ( ROTRIGHT( ( x ), 2 ) ^ ROTRIGHT( ( x ), 13 ) ^ ROTRIGHT( ( x ), 22 ) );
		}

		static private UInt32 EP1( UInt32 x )
		{
			return ( ROTRIGHT( ( x ), 6 ) ^ ROTRIGHT( ( x ), 11 ) ^ ROTRIGHT( ( x ), 25 ) );
		}

		static private UInt32 SIG0( UInt32 x )
		{
			return ( ROTRIGHT( ( x ), 7 ) ^ ROTRIGHT( ( x ), 18 ) ^ ( ( x ) >> 3 ) );
		}

		static private UInt32 SIG1( UInt32 x )
		{
			return ( ROTRIGHT( ( x ), 17 ) ^ ROTRIGHT( ( x ), 19 ) ^ ( ( x ) >> 10 ) );
		}

		#endregion
		
		static private void SHA256Transform( ref SHA256_CTX ctx, byte[] data )
		{
			UInt32 a, b, c, d, e, f, g, h, i, t1, t2;
			UInt32[] m = new UInt32[ 64 ];

			var offset = 0u;
			// Reads the block as sixteen big-endian 32-bit words; the other 48 schedule words are
			// derived from earlier ones.
			for( i = 0; i < 16; ++i, offset += 4 )
			{
				m[ i ] = ( (UInt32)data[ offset ] << 24 ) | ( (UInt32)data[ offset + 1 ] << 16 ) | ( (UInt32)data[ offset + 2 ] << 8 ) | ( (UInt32)data[ offset + 3 ] );
			}

			for( ; i < 64; ++i )
			{
				m[ i ] = SIG1( m[ i - 2 ] ) + m[ i - 7 ] + SIG0( m[ i - 15 ] ) + m[ i - 16 ];
			}

			a = ctx.state[ 0 ];
			b = ctx.state[ 1 ];
			c = ctx.state[ 2 ];
			d = ctx.state[ 3 ];
			e = ctx.state[ 4 ];
			f = ctx.state[ 5 ];
			g = ctx.state[ 6 ];
			h = ctx.state[ 7 ];

			for( i = 0; i < 64; ++i )
			{
				t1 = h + EP1( e ) + CH( e, f, g ) + k[ i ] + m[ i ];
				t2 = EP0( a ) + MAJ( a, b, c );
				h = g;
				g = f;
				f = e;
				e = d + t1;
				d = c;
				c = b;
				b = a;
				a = t1 + t2;
			}

			ctx.state[ 0 ] += a;
			ctx.state[ 1 ] += b;
			ctx.state[ 2 ] += c;
			ctx.state[ 3 ] += d;
			ctx.state[ 4 ] += e;
			ctx.state[ 5 ] += f;
			ctx.state[ 6 ] += g;
			ctx.state[ 7 ] += h;
		}

		static private void SHA256Init( ref SHA256_CTX ctx )
		{
			ctx.datalen = 0;
			ctx.bitlen[ 0 ] = 0;
			ctx.bitlen[ 1 ] = 0;
			
			ctx.state[ 0 ] = 0x6a09e667;
			ctx.state[ 1 ] = 0xbb67ae85;
			ctx.state[ 2 ] = 0x3c6ef372;
			ctx.state[ 3 ] = 0xa54ff53a;
			ctx.state[ 4 ] = 0x510e527f;
			ctx.state[ 5 ] = 0x9b05688c;
			ctx.state[ 6 ] = 0x1f83d9ab;
			ctx.state[ 7 ] = 0x5be0cd19;
		}

		static private void SHA256Update( ref SHA256_CTX ctx, byte[] data, int offset, int count )
		{
			count += offset;
			for( int i = offset; i < count; ++i )
			{
				ctx.data[ ctx.datalen++ ] = data[ i ];

				if( ctx.datalen == 64 )
				{
					SHA256Transform( ref ctx, ctx.data );
					// bitlen advances only when a full block is compressed; the leftover bytes are
					// counted in SHA256Final.
					DBL_INT_ADD( ref ctx.bitlen[ 0 ], ref ctx.bitlen[ 1 ], 512 );
					ctx.datalen = 0;
				}
			}
		}

		static private void SHA256Final( ref SHA256_CTX ctx, byte[] hash )
		{
			var i = ctx.datalen;

			// Padding is 0x80, then zeros, then the 64-bit bit length in bytes 56 to 63. With 56
			// or more bytes buffered there is no room for the length, so this block is padded to
			// 64 and compressed, and a zeroed block then carries the length. For example, with 60
			// buffered, 0x80 goes at 60, zeros at 61 to 63, then bytes 0 to 55 are cleared.
			if( ctx.datalen < 56 )
			{
				ctx.data[ i++ ] = 0x80;
				while( i < 56 )
					ctx.data[ i++ ] = 0x00;
			}
			else
			{
				ctx.data[ i++ ] = 0x80;
				while( i < 64 )
					ctx.data[ i++ ] = 0x00;

				SHA256Transform( ref ctx, ctx.data );

				for( i = 0; i < 56; ++i )
					ctx.data[ i ] = 0x00;
			}

			DBL_INT_ADD( ref ctx.bitlen[ 0 ], ref ctx.bitlen[ 1 ], ctx.datalen * 8 );
			// The length is stored big-endian, with the high word in bytes 56 to 59 and the low
			// word in 60 to 63.
			ctx.data[ 63 ] = (byte)( ctx.bitlen[ 0 ] );
			ctx.data[ 62 ] = (byte)( ctx.bitlen[ 0 ] >> 8 );
			ctx.data[ 61 ] = (byte)( ctx.bitlen[ 0 ] >> 16 );
			ctx.data[ 60 ] = (byte)( ctx.bitlen[ 0 ] >> 24 );
			ctx.data[ 59 ] = (byte)( ctx.bitlen[ 1 ] );
			ctx.data[ 58 ] = (byte)( ctx.bitlen[ 1 ] >> 8 );
			ctx.data[ 57 ] = (byte)( ctx.bitlen[ 1 ] >> 16 );
			ctx.data[ 56 ] = (byte)( ctx.bitlen[ 1 ] >> 24 );
			SHA256Transform( ref ctx, ctx.data );

			// Each state word is written big-endian, so state[0] fills hash bytes 0 to 3.
			for( i = 0; i < 4; ++i )
			{
				hash[ i ] = (byte)( ( ctx.state[ 0 ] >> ( 24 - (int)i * 8 ) ) & 0x000000ff );
				hash[ i + 4 ] = (byte)( ( ctx.state[ 1 ] >> ( 24 - (int)i * 8 ) ) & 0x000000ff );
				hash[ i + 8 ] = (byte)( ( ctx.state[ 2 ] >> ( 24 - (int)i * 8 ) ) & 0x000000ff );
				hash[ i + 12 ] = (byte)( ( ctx.state[ 3 ] >> ( 24 - (int)i * 8 ) ) & 0x000000ff );
				hash[ i + 16 ] = (byte)( ( ctx.state[ 4 ] >> ( 24 - (int)i * 8 ) ) & 0x000000ff );
				hash[ i + 20 ] = (byte)( ( ctx.state[ 5 ] >> ( 24 - (int)i * 8 ) ) & 0x000000ff );
				hash[ i + 24 ] = (byte)( ( ctx.state[ 6 ] >> ( 24 - (int)i * 8 ) ) & 0x000000ff );
				hash[ i + 28 ] = (byte)( ( ctx.state[ 7 ] >> ( 24 - (int)i * 8 ) ) & 0x000000ff );
			}
		}

		/// <summary>
		/// A null or empty argument starts a fresh hash; otherwise the argument must be a string
		/// produced by GetState. The digest is not part of that state, so Hash throws on a restored
		/// instance until TransformFinalBlock runs.
		/// </summary>
		public SHA256Persistable( string jsonState = null )
		{
			if( String.IsNullOrEmpty( jsonState ) )
				Initialize();
			else
			{
				JObject jState = JObject.Parse( jsonState );

				m_State = jState.ToObject<SHA256_CTX>();
			}
		}

		public string GetState()
		{
			JObject jState = JObject.FromObject( m_State );

			return jState.ToString();
		}

		#region ICryptoTransform
		public bool CanReuseTransform
		{
			get { return false; }
		}

		public bool CanTransformMultipleBlocks
		{
			get { return true; }
		}

		public int InputBlockSize
		{
			// An input block size of 1 lets callers such as CryptoStream pass any number of bytes
			// at a time.
			get { return 1; }
		}

		public int OutputBlockSize
		{
			get { return 1; }
		}

		public byte[] Hash
		{
			get
			{
				if( m_Hash == null )
					throw new CryptographicUnexpectedOperationException();
				return m_Hash;
			}
		}

		public void Initialize()
		{
			m_State = new SHA256_CTX()
			{
				data = new byte[ 64 ],
				bitlen = new UInt32[ 2 ],
				state = new UInt32[ 8 ]
			};

			SHA256Init( ref m_State );
		}

		public int TransformBlock(byte[] inputBuffer      , int inputOffset      , int inputCount, 
		                          byte[] outputBuffer     , int outputOffset
		                      )
		{
			// The output is an unchanged copy of the input; only the hash state is affected.
			Buffer.BlockCopy( inputBuffer, inputOffset, outputBuffer, outputOffset, inputCount );
			SHA256Update( ref m_State, inputBuffer, inputOffset, inputCount );
			return inputCount;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer      , int inputOffset      , int inputCount )
		{
			byte[] outputBuffer = new byte[inputCount];

			if( inputCount > 0 )
			{
				Buffer.BlockCopy( inputBuffer, inputOffset, outputBuffer, 0, inputCount );
				SHA256Update( ref m_State, inputBuffer, inputOffset, inputCount );
			}

			m_Hash = new byte[ 32 ];
			// SHA256Final pads m_State in place, so this state cannot continue hashing; call
			// Initialize to start again.
			SHA256Final( ref m_State, m_Hash );

			return outputBuffer;
		}

		public void Dispose()
		{
			// Nothing to do in managed version
		}
		#endregion
	}
}
