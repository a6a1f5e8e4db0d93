/*
 * Holds four named string slots, each numbered name property paired with a value property of the
 * same number, all settable and unvalidated.
 */
namespace WelmeVio
{
    public class Assets
    {
        public string asset1Name { get; set; }
        public string asset2Name { get; set; }
        public string asset3Name { get; set; }
        public string asset4Name { get; set; }
        public string asset1 { get; set; }
        public string asset2 { get; set; }
        public string asset3 { get; set; }
        public string asset4 { get; set; }
    }
}
