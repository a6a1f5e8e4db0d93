/*
 * Pairs a name with an arbitrary object, holding both in public, mutable fields.
 */
using PelneRix.Properties;
using System;

namespace PelneRix
{
    public class ScriptObject
    {
        public string Name;
        public object Object;

        public ScriptObject(string name, object obj)
        {
            Name = name;
            Object = obj;
        }

    }
}
