/*
 * Static helpers for the xml generator: date parsing that falls back to a default instead of
 * throwing, mapping a runtime value to a DataType, reading a file's bytes, and UTF-8/Base64
 * conversion that yields an empty string on failure.
 */
using static PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator;
using System;
using System.IO;
using System.Text;

namespace PrilelixXmlGenerator.Common
{
	public static class CmnFunctions
	{
		#region Conversion functions
		/// <summary>
		/// Null, empty or unparseable input returns the current time, and parsing follows the
		/// current culture.
		/// </summary>
		public static DateTime SafeStringToDateTime(string dateTimeString)
		{
			DateTime parsedDateTime = DateTime.Now;
			if(!string.IsNullOrEmpty(dateTimeString) && DateTime.TryParse(dateTimeString, out parsedDateTime))
			{
				return parsedDateTime;
			}
			else
			{
				return DateTime.Now;
			}
		}
		
		/// <summary>
		/// This is the same parse as the overload above, but the caller picks the fallback value.
		/// </summary>
		public static DateTime SafeStringToDateTime(string dateTimeString, DateTime defaultDateTime)
		{
			DateTime parsedDateTime = DateTime.Now;
			if(!string.IsNullOrEmpty(dateTimeString) && DateTime.TryParse(dateTimeString, out parsedDateTime))
			{
				return parsedDateTime;
			}
			else
			{
				return defaultDateTime;
			}
		}
		
		public static DataType GetDataTypeFromObject(object value)
		{
			// The checks run in order: long and float count as Float, int as Int, and byte and
			// byte[] as Binary. Null and any other type, such as short or decimal, give Unknown.
			if(value is string)	return DataType.String;
			else if(value is double || value is float || value is long) return DataType.Float;
			else if(value is int) return DataType.Int;
			else if(value is bool) return DataType.Bool;
			else if(value is byte[] || value is byte) return DataType.Binary;
			else return DataType.Unknown;
		}

		public static byte[] GetByteArrayFromPath(string filePath)
        {
			return File.ReadAllBytes(filePath);
        }
		#endregion Conversion functions

		#region String conversion functions
		public static string EncodeToBase64(string PlainText)
		{
			try
			{
				byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(PlainText);
				return Convert.ToBase64String(plainTextBytes);
			}
			catch
			{
				// A null argument makes GetBytes throw, and that exception is caught here.
				return "";
			}
		}

		public static string DecodeFromBase64(string Base64EncodedString)
		{
			try
			{
				byte[] byteArray = Convert.FromBase64String(Base64EncodedString);
				return Encoding.UTF8.GetString(byteArray);
			}
			catch
			{
				// Malformed Base64 or null input ends up here rather than propagating to the
				// caller.
				return "";
			}
		}
		#endregion
	}
}
