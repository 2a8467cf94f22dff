/*
 * Internal class whose static constructor, constructor and Initialize method all have empty bodies
 * and NoInlining, so the JIT never inlines them.
 */
namespace ObfuscatorRuntime
{
    using System.Runtime.CompilerServices;

    internal class RuntimeHelper
    {
        private static bool initialized;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RuntimeHelper()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RuntimeHelper()
        {
        }
    }
}
