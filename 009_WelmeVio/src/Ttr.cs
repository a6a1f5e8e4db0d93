/*
 * Groups Settings options, Setup parameters, a list of Result entries and a Comment2.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class Ttr
    {
        public Settings settings { get; set; }
        public Setup setup { get; set; }
        public List<Result> results { get; set; }
        public Comment2 comment { get; set; }
    }
}
