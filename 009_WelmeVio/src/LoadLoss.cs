/*
 * Groups Settings9 display flags, Setup7 parameters, a list of Result7 entries, a Comment8 and a
 * string id.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class LoadLoss
    {
        public Settings9 settings { get; set; }
        public Setup7 setup { get; set; }
        public List<Result7> results { get; set; }
        public Comment8 comment { get; set; }
        public string id { get; set; }
    }
}
