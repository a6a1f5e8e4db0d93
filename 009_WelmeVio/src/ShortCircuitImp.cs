/*
 * Groups Settings6 display flags, Setup4 parameters, a list of Result4 entries and a Comment5.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class ShortCircuitImp
    {
        public Settings6 settings { get; set; }
        public Setup4 setup { get; set; }
        public List<Result4> results { get; set; }
        public Comment5 comment { get; set; }
    }
}
