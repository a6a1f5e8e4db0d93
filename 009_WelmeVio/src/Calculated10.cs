/*
 * Holds computed nullable values and a connection string; Result3 carries one through its
 * calculated property.
 */
namespace WelmeVio
{
    public class Calculated10
    {
        public float? i { get; set; }
        public float? z { get; set; }
        public float? xp { get; set; }
        public float? lp { get; set; }
        public float? pf { get; set; }
        public string connection { get; set; }
    }
}
