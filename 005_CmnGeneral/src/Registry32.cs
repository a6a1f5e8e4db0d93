/*
 * Reads, writes and deletes registry values through the 32-bit registry view, taking a full key
 * path whose first segment names the hive.
 */
using System;
using Microsoft.Win32;

namespace CmnGeneral
{
	public class Registry32
	{
		static protected char[] m_Separators = new char[] { '\\', '/' };

		public static object GetValue( string keyName, string valueName, object defaultValue )
		{
			// ParseKeyName runs first and replaces keyName with the subkey path that OpenSubKey
			// uses.
			using( RegistryKey rootKey = RegistryKey.OpenBaseKey( ParseKeyName( keyName, out keyName ), RegistryView.Registry32 ) )
			using( RegistryKey key = rootKey.OpenSubKey( keyName ) )
			{
				// A missing key returns null, while a missing value under an existing key returns
				// defaultValue.
				if( key == null )
					return null;

				return key.GetValue( valueName, defaultValue );
			}
		}

		public static void SetValue( string keyName, string valueName, object value, RegistryValueKind valueKind = RegistryValueKind.Unknown )
		{
			using( RegistryKey rootKey = RegistryKey.OpenBaseKey( ParseKeyName( keyName, out keyName ), RegistryView.Registry32 ) )
			using( RegistryKey key = rootKey.CreateSubKey( keyName, true ) )
			{
				// With RegistryValueKind.Unknown, the kind is chosen from the value's .NET type.
				key.SetValue( valueName, value, valueKind );
			}
		}

		public static void DeleteValue( string keyName, string valueName, bool bThrowOnMissingValue = true )
		{
			using( RegistryKey rootKey = RegistryKey.OpenBaseKey( ParseKeyName( keyName, out keyName ), RegistryView.Registry32 ) )
			using( RegistryKey key = rootKey.OpenSubKey( keyName, true ) )
			{
				if( key == null )
				{
					if( bThrowOnMissingValue )
						throw new ArgumentException("No value exists with that name.");
					return;
				}

				key.DeleteValue( valueName, bThrowOnMissingValue );
			}
		}

		public static RegistryHive ParseKeyName( string keyName, out string subKeyName )
		{
			// Either a backslash or a slash ends the hive name: "HKEY_CURRENT_USER/Software\X"
			// gives CurrentUser and "Software\X". Hive names must be written in full and in upper
			// case, so "HKCU\X" throws.
			int separatorPos = keyName.IndexOfAny( m_Separators );

			if( separatorPos < 0 )
				throw new ArgumentException("Invalid key name!");

			var hiveName = keyName.Substring( 0, separatorPos );
			subKeyName = keyName.Substring( separatorPos + 1 );
			switch( hiveName )
			{
				case "HKEY_CURRENT_USER": return RegistryHive.CurrentUser;
				case "HKEY_LOCAL_MACHINE": return RegistryHive.LocalMachine;
				case "HKEY_CLASSES_ROOT": return RegistryHive.ClassesRoot;
				case "HKEY_USERS": return RegistryHive.Users;
				case "HKEY_PERFORMANCE_DATA": return RegistryHive.PerformanceData;
				case "HKEY_CURRENT_CONFIG": return RegistryHive.CurrentConfig;
				default: throw new ArgumentException("Invalid registry root!");
			}
		}

	}
}
