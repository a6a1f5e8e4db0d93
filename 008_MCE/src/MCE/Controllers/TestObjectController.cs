/*
 * Holds one TestObject in a public field, created at construction; the empty constructor adds
 * nothing.
 */
using MCE.Models;

namespace MCE.Controllers
{
    class TestObjectController
    {
        public TestObject MainTestObject = new TestObject();



        public TestObjectController()
        {
        }
    }
}
