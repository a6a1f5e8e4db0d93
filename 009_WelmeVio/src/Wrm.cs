/*
 * Groups Settings2 temperature options, Setup2 parameters, a list of Result2 entries and a
 * Comment3.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class Wrm
    {
        public Settings2 settings { get; set; }
        public Setup2 setup { get; set; }
        public List<Result2> results { get; set; }
        public Comment3 comment { get; set; }
    }
}
