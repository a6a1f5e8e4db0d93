/*
 * Wraps a single comment string; ShortCircuitImp carries one as its comment.
 */
namespace WelmeVio
{
    public class Comment5
    {
        public string comment { get; set; }
    }
}
