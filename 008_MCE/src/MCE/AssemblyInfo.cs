/*
 * The About box's texts, read from this assembly's attributes (set in MCE.csproj).
 */
using System.Reflection;

namespace MCE
{
    class AssemblyInfo
    {
        private Assembly m_Assembly = Assembly.GetExecutingAssembly();

        public string Title
        {
            get { return m_Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? ""; }
        }
        public string Company
        {
            get { return m_Assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? ""; }
        }
        public string Copyright
        {
            get { return m_Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? ""; }
        }
        public string AssemblyVersion
        {
            get { return m_Assembly.GetName().Version.ToString(); }
        }
    }
}
