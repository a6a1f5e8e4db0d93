/*
 * Wraps a single comment string; Wrm carries one as its comment.
 */
namespace WelmeVio
{
    public class Comment3
    {
        public string comment { get; set; }
    }
}
