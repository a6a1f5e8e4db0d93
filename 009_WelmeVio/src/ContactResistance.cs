/*
 * Groups Settings4 options, a list of Datum2 rows and a comment object.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class ContactResistance
    {
        public Settings4 settings { get; set; }
        public List<Datum2> data { get; set; }
        public Comment13 comment { get; set; }
    }
}
