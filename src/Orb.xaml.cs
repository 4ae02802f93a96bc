/*
 * A user control, built from its XAML, that the tests count as pegs.
 */
using System.Windows.Controls;

namespace SLPegSolitaire
{
    public partial class Orb : UserControl
    {
        public Orb()
        {
            InitializeComponent();
        }
    }
}
