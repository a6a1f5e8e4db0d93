using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    public class ConstDefTests
    {
        /// <summary>006's start finds ConstDef.dll beside it by file name and reads the application name from its metadata.</summary>
        [Fact]
        public void AppNameIsReadFromConstDefDllByName()
        {
            string path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ConstDef.dll");
            var field = Assembly.LoadFrom(path).GetType("ConstDef.Str").GetField("APPNAME_STR");
            Assert.Equal("RaldaVo.v11.3", field.GetRawConstantValue());
        }
    }
}
