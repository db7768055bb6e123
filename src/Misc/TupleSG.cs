using System.Windows.Forms;
using System.Windows;

namespace Weltalor.Misc
{
    /// <summary>
    /// Mutable pair whose items are plain settable fields.
    /// </summary>
    public class TupleSG<T1,T2> {
    
        public T1 Item1;
        public T2 Item2;

        public TupleSG( T1 item1, T2 item2 ) {
            Item1 = item1;
            Item2 = item2;
        }

    }
}
