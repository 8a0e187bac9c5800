// Stand-in for the classes that hide the program's own strings. It decodes nothing: every
// call gives string.Empty, so the code that chooses or joins by such a string does not reach
// its target (README.md, "What stops on hidden strings").
namespace T9ceBA7grnU26IGcDIh
{
    public static class wExGJT7j5ui5EYQ9tEG
    {
        public static string kvdyvCJPog(int index) => string.Empty;
    }
}

namespace XToiV4YeXm1xKsdlJUB
{
    public static class wCOY8EYKOYb7g4MyHfi
    {
        public static string xKIPDWyEYD(int index) => string.Empty;
    }
}
