using Xunit;

namespace Tests
{
    public class ConstDefTests
    {
        [Fact]
        public void AppNameIsReadByReflection()
        {
            var f = typeof(ConstDef.Str).GetField("APPNAME_STR");
            Assert.Equal("RaldaVo.v11.3", f.GetRawConstantValue());
        }
    }
}
