/*
 * Wraps a single comment string; Magbal carries one as its comment.
 */
namespace WelmeVio
{
    public class Comment7
    {
        public string comment { get; set; }
    }
}
