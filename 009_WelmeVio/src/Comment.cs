/*
 * Wraps a single settable comment string with no validation or default.
 */
namespace WelmeVio
{
    public class Comment
    {
        public string comment { get; set; }
    }
}
