/*
 * Wraps a single comment string; Excitation carries one as its comment.
 */
namespace WelmeVio
{
    public class Comment4
    {
        public string comment { get; set; }
    }
}
