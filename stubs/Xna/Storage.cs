// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage: the title's folder is the program's.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageContainer
    {
        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }
    }
}
