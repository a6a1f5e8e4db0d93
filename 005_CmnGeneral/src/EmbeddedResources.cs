/*
 * Loads manifest resources from an assembly, either whole into a byte array or as a stream, with
 * an optional case-insensitive name lookup and a gzip-decompressing wrapper. When no assembly is
 * given, each public method uses the assembly that called it.
 */
using System;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace CmnGeneral
{
	public static class EmbeddedResources
	{
		public static byte[] LoadManifestResource( this Assembly assembly, string resourceName )
		{
			Stream stream = assembly.GetManifestResourceStream( resourceName );

			// Null is returned when no resource has exactly this name; otherwise the buffer is
			// sized to the whole stream, and a single Read must fill it or an exception is thrown.
			if( stream == null )
				return null;

			byte[] buffer = new byte[stream.Length];

			if( buffer.Length != stream.Read( buffer, 0, buffer.Length ) )
				throw new Exception( "Error reading from resource stream!" );

			return buffer;
		}

		public static GZipStream GetCompressedResource( string resourceName, Assembly assembly = null, StringComparison comparison = StringComparison.OrdinalIgnoreCase )
		{
			// The caller is resolved here rather than inside GetResourceStream, where
			// GetCallingAssembly would report this library instead of the caller.
			if( assembly == null )
				assembly = Assembly.GetCallingAssembly();

			Stream sourceStream = GetResourceStream( resourceName, assembly, comparison );

			if( sourceStream != null )
				return new GZipStream( sourceStream, CompressionMode.Decompress );

			return null;
		}

		public static string[] GetResourceList( Assembly assembly = null )
		{
			if( assembly == null )
				assembly = Assembly.GetCallingAssembly();

			return assembly.GetManifestResourceNames();
		}

		public static Stream GetResourceStream( string resourceName, Assembly assembly = null, StringComparison comparison = StringComparison.OrdinalIgnoreCase )
		{
			if( assembly == null )
				assembly = Assembly.GetCallingAssembly();

			Stream sourceStream = assembly.GetManifestResourceStream( resourceName );

			if( sourceStream == null && comparison != StringComparison.Ordinal )
			{
				// Since resource names are case sensitive, try matching names case insensitively if requested...

				string[] availableResources = assembly.GetManifestResourceNames();
				// If more than one name matches under the comparison, SingleOrDefault throws
				// InvalidOperationException; no match leaves resourceName null, so the method
				// returns null.
				resourceName = availableResources.Where( n => String.Compare( n, resourceName, comparison ) == 0 ).SingleOrDefault();

				if( resourceName != null )
					sourceStream = assembly.GetManifestResourceStream( resourceName );
			}

			return sourceStream;
		}


	}
}
