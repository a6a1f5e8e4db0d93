/*
 * Wraps a single comment string; LoadLoss carries one as its comment.
 */
namespace WelmeVio
{
    public class Comment8
    {
        public string comment { get; set; }
    }
}
