/*
 * GUIDs of the add-in's own shared parameters. The type-info parameter is the one that
 * ParametersService binds to wall types rather than to wall instances.
 */
namespace Lannevel.Model
{
    public static class BuiltInSharedParameters
    {
        public static class RevitEntityTypeInfo
        {
            public const string Id = "3931e407-0bac-47d5-8d80-8ce8a5400937";
        }
    }
}
