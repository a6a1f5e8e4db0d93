/*
 * Groups the empty Settings7, Setup5 parameters, a list of Result5 entries and a Comment6.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class Frsl
    {
        public Settings7 settings { get; set; }
        public Setup5 setup { get; set; }
        public List<Result5> results { get; set; }
        public Comment6 comment { get; set; }
    }
}
