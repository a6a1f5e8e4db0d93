/*
 * Provides helpers for assembly and type names: the file path from an assembly's CodeBase, the
 * simple name before the first comma of its full name, and a C#-style generic type name built by
 * recursion over declaring types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace CmnGeneral
{
	public static class ReflectionExtensions
	{
		public static string GetOriginalAssemblyPath( this Assembly assembly )
		{
			var uri = new UriBuilder( assembly.CodeBase );
			// The CodeBase URI becomes a local path with escapes undone, so %20 turns into a
			// space.
			return Path.GetFullPath( Uri.UnescapeDataString( uri.Path ) );
		}

		public static string GetBaseName( this Assembly assembly )
		{
			var fullName = assembly.FullName;
			var commaPos = fullName.IndexOf( ',' );

			if( commaPos < 0 )
				throw DebugHelp.NEW_EXCEPTION( "Unexpected assembly name format!" );

			return fullName.Substring( 0, commaPos );
		}

		public static string GetCSharpType( this Type type )
		{
			return GetCSharpRepresentation( type, true );
		}

		private static string GetCSharpRepresentation( Type t, bool trimArgCount )
		{
			if( t.IsGenericType )
			{
				var availableArguments = new List<Type>( t.GetGenericArguments() );

				return GetCSharpRepresentation( t, trimArgCount, availableArguments );
			}
			else
				return t.Name;
		}

		/// <summary>
		/// availableArguments is shared down the recursion and consumed from the front, so outer
		/// types take their arguments first. For Outer&lt;int&gt;.Inner&lt;string&gt;, Outer takes
		/// Int32 and Inner takes the remaining String, giving
		/// Outer&lt;Int32&gt;+Inner&lt;String&gt;. CLR names are used, so string appears as String.
		/// </summary>
		private static string GetCSharpRepresentation( Type t, bool trimArgCount, List<Type> availableArguments )
		{
			if( t.IsGenericType )
			{
				string value = t.Name;
				if( trimArgCount && value.IndexOf( "`" ) > -1 )
				{
					value = value.Substring( 0, value.IndexOf( "`" ) );
				}

				if( t.DeclaringType != null )
				{
					// This is a nested type, build the nesting type first
					value = GetCSharpRepresentation( t.DeclaringType, trimArgCount, availableArguments ) + "+" + value;
				}

				// Build the type arguments (if any)
				string argString = "";
				var thisTypeArgs = t.GetGenericArguments();
				for( int i = 0; i < thisTypeArgs.Length && availableArguments.Count > 0; i++ )
				{
					if( i != 0 ) argString += ", ";

					argString += GetCSharpRepresentation( availableArguments[0], trimArgCount );
					availableArguments.RemoveAt( 0 );
				}

				// If there are type arguments, add them with < >
				if( argString.Length > 0 )
				{
					value += "<" + argString + ">";
				}

				return value;
			}
			else
			{
				return t.Name;
			}
		}
	}
}
