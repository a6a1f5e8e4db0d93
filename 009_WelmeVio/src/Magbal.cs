/*
 * Groups the empty Settings8, Setup6 parameters, a list of Result6 entries and a Comment7.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class Magbal
    {
        public Settings8 settings { get; set; }
        public Setup6 setup { get; set; }
        public List<Result6> results { get; set; }
        public Comment7 comment { get; set; }
    }
}
