using System.Linq;
using System.Windows.Controls;
using Host;
using SLPegSolitaire;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the game as the plug-in does: started with initParams, then fed mouse lines.
    /// </summary>
    public class GameTests
    {
        private static Grid LayoutRoot(App app)
        {
            return (Grid)((PegBoard)app.RootVisual).FindName("LayoutRoot");
        }

        [Fact]
        public void StartShowsTheBoardThatInitParamsAskFor()
        {
            var english = LayoutRoot(Plugin.Start("DefaultEnglish=true"));
            Assert.Equal(33, english.Children.OfType<PegHole>().Count());
            Assert.Equal(32, english.Children.OfType<Orb>().Count());
            Assert.DoesNotContain(english.Children.OfType<Orb>(), o => Grid.GetRow(o) == 3 && Grid.GetColumn(o) == 3);

            var european = LayoutRoot(Plugin.Start());
            Assert.Equal(37, european.Children.OfType<PegHole>().Count());
            Assert.Equal(36, european.Children.OfType<Orb>().Count());
        }
    }
}
