/*
 * Fills an options object of type T from the command line, exposed through Options. The
 * constructor that takes args inspects the raw command line. If that line contains a '{',
 * everything from the first brace on is deserialized as JSON into T. Otherwise Parse matches each
 * argument by name to a public instance property of T and converts its value to that property's
 * type.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CmnGeneral
{
    public class CommandLineParser<T> where T : new()
    {
        public bool CaseSensitive { get; set; }

        public T Options { get; protected set; }

        public CommandLineParser()
        {
            CaseSensitive = false;
        }

        public CommandLineParser(string[] args) : this()
        {
            // Environment.CommandLine is searched, not args, and args is ignored whenever a brace
            // appears anywhere in that line.
            var i = Environment.CommandLine.IndexOf('{');
            if (i >= 0)
            {
                Options = JsonConvert.DeserializeObject<T>(Environment.CommandLine.Substring(i));
            }
            else
            {
                Parse(args);
            }
        }

        public T Parse(string[] args)
        {
            // Each call starts from a fresh T, so unnamed properties keep their defaults and a
            // repeated switch overwrites the earlier one.
            Options = new T();
            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (string arg in args)
            {
                _CommandLineExtensions.ArgumentInfo argInfo = new _CommandLineExtensions.ArgumentInfo(arg);
                // SingleOrDefault throws InvalidOperationException if two properties match, which
                // case-insensitive matching allows for names that differ only in case.
                PropertyInfo prop = props.Where(p => argInfo.IsMatch(p.Name, CaseSensitive)).SingleOrDefault();
                if (prop == default(PropertyInfo))
                {
                    throw new ArgumentException(String.Format(@"Unrecognized command-line option ""{0}""!", argInfo.Name));
                }
                // A Boolean property becomes true whenever its switch is present, whatever value
                // follows it.
                if (prop.PropertyType == typeof(Boolean))
                {
                    prop.SetValue(Options, true);
                }
                else if (prop.PropertyType == typeof(String))
                {
                    prop.SetValue(Options, argInfo.Value);
                }
                else if (prop.PropertyType == typeof(Int32))
                {
                    // Numbers parse with the current culture: a null value throws
                    // ArgumentNullException, text like "abc" throws FormatException, and "300" for
                    // a Byte throws OverflowException.
                    prop.SetValue(Options, Int32.Parse(argInfo.Value));
                }
                else if (prop.PropertyType == typeof(Int16))
                {
                    prop.SetValue(Options, Int16.Parse(argInfo.Value));
                }
                else if (prop.PropertyType == typeof(Int64))
                {
                    prop.SetValue(Options, Int64.Parse(argInfo.Value));
                }
                else if (prop.PropertyType == typeof(UInt32))
                {
                    prop.SetValue(Options, UInt32.Parse(argInfo.Value));
                }
                else if (prop.PropertyType == typeof(UInt16))
                {
                    prop.SetValue(Options, UInt16.Parse(argInfo.Value));
                }
                else if (prop.PropertyType == typeof(UInt64))
                {
                    prop.SetValue(Options, UInt64.Parse(argInfo.Value));
                }
                else if (prop.PropertyType == typeof(Byte))
                {
                    prop.SetValue(Options, Byte.Parse(argInfo.Value));
                }
                else if (prop.PropertyType == typeof(SByte))
                {
                    prop.SetValue(Options, SByte.Parse(argInfo.Value));
                }
                else if (prop.PropertyType == typeof(float))
                {
                    prop.SetValue(Options, float.Parse(argInfo.Value));
                }
                else if (prop.PropertyType == typeof(Double))
                {
                    prop.SetValue(Options, Double.Parse(argInfo.Value));
                }
                else
                {
                    // Any other property type, including enums and nullable numbers, stops parsing
                    // here.
                    throw new NotSupportedException("Unknown argument type!");
                }
            }
            return Options;
        }
    }
}
