/*
 * Holds a single string suffix that starts empty.
 */
namespace PelneRix
{
    public class TagMapParent
    {
        public string m_Suffix = "";
    }
}
