/*
 * Wraps a single comment string; Frsl carries one as its comment.
 */
namespace WelmeVio
{
    public class Comment6
    {
        public string comment { get; set; }
    }
}
