/*
 * Groups the empty Settings5, Setup3 parameters, a list of Result3 entries and a Comment4.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class Excitation
    {
        public Settings5 settings { get; set; }
        public Setup3 setup { get; set; }
        public List<Result3> results { get; set; }
        public Comment4 comment { get; set; }
    }
}
