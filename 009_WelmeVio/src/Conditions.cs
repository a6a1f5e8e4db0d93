/*
 * Holds condition details as properties; date and ambientTemp are kept as unparsed strings, while
 * humidity alone is a nullable float.
 */
namespace WelmeVio
{
    public class Conditions
    {
        public string date { get; set; }
        public string ambientUnit { get; set; }
        public string reason { get; set; }
        public string weather { get; set; }
        public string tester { get; set; }
        public string ambientTemp { get; set; }
        public float? humidity { get; set; }
    }
}
