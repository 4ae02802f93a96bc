/*
 * A user control, built from its XAML, that the tests count as holes.
 */
using System.Windows.Controls;

namespace SLPegSolitaire
{
    public partial class PegHole : UserControl
    {
        public PegHole()
        {
            InitializeComponent();
        }
    }
}
