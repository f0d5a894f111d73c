/*
 * Style's static constructor calls ResourceIdManager.UpdateIdValues once, before any Style member
 * is first used.
 */
using System.CodeDom.Compiler;
using Android.Runtime;

namespace ZalbeRio.Droid
{
    public partial class Resource
    {
        public partial class Style
        {
            static Style()
            {
                ResourceIdManager.UpdateIdValues();
            }

            /// <summary>
            /// The private constructor prevents creating Style instances.
            /// </summary>
            private Style() {}
        }
    }
}
