/*
 * Wraps a single comment string; DeMag carries one as its comment.
 */
namespace WelmeVio
{
    public class Comment10
    {
        public string comment { get; set; }
    }
}
