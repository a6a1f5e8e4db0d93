/*
 * Wraps a single comment string; Ttr carries one as its comment.
 */
namespace WelmeVio
{
    public class Comment2
    {
        public string comment { get; set; }
    }
}
