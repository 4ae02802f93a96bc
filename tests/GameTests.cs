/*
 * Each test starts its own game with Plugin.Start and drives it with Plugin.Deliver mouse lines.
 * It then reads the grid named LayoutRoot, where Orb children count as pegs and PegHole children
 * as holes, and a child's Grid row and column give its cell. Play and Centre turn moves written
 * "rc-rc" into a press at one cell's centre and a move and release at the other's. Game-end tests
 * listen to GameFinished and capture Console output, because MessageBox.Show writes there in this
 * runtime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Host;
using SLPegSolitaire;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the game as the plug-in does: started with initParams, then fed mouse lines. Cell (r, c)
    /// has its centre at page point (100c + 50, 100r + 50).
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Thirty jumps on the English board leave 32 - 30 = 2 pegs, and either added 31st jump
        /// leaves one; the theory expects Win only when that jump lands on 33, the centre.
        /// </summary>
        private const string ThirtyMoves = "13-33 21-23 02-22 04-02 23-21 20-22 24-04 26-24 32-12 02-22 30-32 32-12 34-14 04-24 36-34 "
            + "34-14 52-32 40-42 42-22 12-32 32-34 44-24 14-34 46-44 43-45 64-44 34-54 62-64 64-44 45-43";

        private static Grid LayoutRoot(App app)
        {
            // FindName reads the x:Name entries that the XAML loader recorded on the board.
            return (Grid)((PegBoard)app.RootVisual).FindName("LayoutRoot");
        }

        private static List<Orb> Pegs(App app)
        {
            return LayoutRoot(app).Children.OfType<Orb>().ToList();
        }

        private static Orb PegAt(App app, int row, int column)
        {
            // SingleOrDefault gives null for an empty cell and throws if two pegs claim the same
            // cell.
            return Pegs(app).SingleOrDefault(o => Grid.GetRow(o) == row && Grid.GetColumn(o) == column);
        }

        private static string Centre(char row, char column)
        {
            // Digits become pixels, x first: row '1' and column '3' give "350 150".
            return (100 * (column - '0') + 50) + " " + (100 * (row - '0') + 50);
        }

        /// <summary>
        /// Drags from the first cell's centre to the second's, for each move such as "13-33".
        /// </summary>
        private static void Play(App app, string moves)
        {
            // Each move must keep the five-character form, since move[4] is read.
            foreach (var move in moves.Split(' '))
            {
                Plugin.Deliver(app, "down " + Centre(move[0], move[1]));
                // The move comes before the release so that the dragged peg can follow the pointer
                // to the target.
                Plugin.Deliver(app, "move " + Centre(move[3], move[4]));
                Plugin.Deliver(app, "up " + Centre(move[3], move[4]));
            }
        }

        [Fact]
        public void StartShowsTheBoardThatInitParamsAskFor()
        {
            var english = LayoutRoot(Plugin.Start("DefaultEnglish=true"));
            Assert.Equal(33, english.Children.OfType<PegHole>().Count());
            Assert.Equal(32, english.Children.OfType<Orb>().Count());
            // The English board starts with its centre, (3, 3), empty.
            Assert.DoesNotContain(english.Children.OfType<Orb>(), o => Grid.GetRow(o) == 3 && Grid.GetColumn(o) == 3);

            var european = LayoutRoot(Plugin.Start());
            Assert.Equal(37, european.Children.OfType<PegHole>().Count());
            Assert.Equal(36, european.Children.OfType<Orb>().Count());
        }

        [Fact]
        public void PressedPegFollowsThePointerAboveTheOtherPegs()
        {
            var app = Plugin.Start("DefaultEnglish=true");
            var peg = PegAt(app, 1, 3);
            // Pressing at (350, 150) and then moving to (450, 180) shifts the pointer by 100 and
            // 30, and the peg's offset must match.
            Plugin.Deliver(app, "down 350 150");
            Plugin.Deliver(app, "move 400 160");
            Plugin.Deliver(app, "move 450 180");

            // Arrange adds this translate to the peg's laid-out position, which is why the hit
            // test below finds the peg under the pointer.
            var offset = (TranslateTransform)peg.RenderTransform;
            Assert.Equal(100, offset.X);
            Assert.Equal(30, offset.Y);
            // The peg at (1, 4) comes later among the children, so only the raised ZIndex puts the dragged peg on top.
            Assert.Same(peg, VisualTreeHelper.FindElementsInHostCoordinates(new Point(450, 180), app.RootVisual).OfType<Orb>().First());
            Plugin.Deliver(app, "up 450 180");
        }

        [Fact]
        public void JumpMovesThePegAndTakesTheJumpedOne()
        {
            var app = Plugin.Start("DefaultEnglish=true");
            var peg = PegAt(app, 1, 3);
            Play(app, "13-33");

            Assert.Same(peg, PegAt(app, 3, 3));
            // After a legal drop the peg sits in its new grid cell with no drag offset left.
            Assert.Equal(0, ((TranslateTransform)peg.RenderTransform).Y);
            Assert.Null(PegAt(app, 2, 3));
            Assert.Null(PegAt(app, 1, 3));
            // Only the jumped peg is removed: 32 - 1.
            Assert.Equal(31, Pegs(app).Count);
        }

        [Fact]
        public void IllegalDropsAndPressesOnEmptyHolesChangeNothing()
        {
            var app = Plugin.Start();
            // Maps each peg object to its cell, so a moved, removed or added peg shows up as a
            // difference.
            Func<Dictionary<Orb, (int, int)>> pegCells = () => Pegs(app).ToDictionary(o => o, o => (Grid.GetRow(o), Grid.GetColumn(o)));
            var cells = pegCells();
            Action assertUnchanged = () =>
            {
                Assert.Equal(cells, pegCells());
                Assert.All(Pegs(app), o => Assert.Equal(0, ((TranslateTransform)o.RenderTransform).X));
            };

            // A press on the empty centre starts no drag.
            Play(app, "33-13");
            assertUnchanged();
            // Onto an occupied hole, onto a cell one away, diagonally.
            Play(app, "21-23 23-33 11-33");
            assertUnchanged();
            // Off the board.
            Plugin.Deliver(app, "down 350 150");
            // A y of 750 lies below the 700-pixel board.
            Plugin.Deliver(app, "move 350 750");
            Plugin.Deliver(app, "up 350 750");
            assertUnchanged();

            // Over an empty hole.
            Play(app, "13-33");
            // The legal jump changes the cells, so the snapshot is taken again.
            cells = pegCells();
            // The jump 13-33 emptied (1, 3) and (2, 3), so this jump would cross an empty hole.
            Play(app, "03-23");
            assertUnchanged();
        }

        [Theory]
        [InlineData(ThirtyMoves + " 53-33", Outcome.Win)]
        [InlineData(ThirtyMoves + " 43-63", Outcome.Lose)]
        [InlineData("31-33 34-32 13-33 43-23 36-34 63-43", Outcome.Lose)]
        public void GameEndIsRaisedAndShownAfterTheLastMoveOnly(string moves, Outcome outcome)
        {
            var app = Plugin.Start("DefaultEnglish=true");
            var outcomes = new List<Outcome>();
            ((PegBoard)app.RootVisual).GameFinished += (sender, e) => outcomes.Add(e.Outcome);
            var output = new StringWriter();
            var console = Console.Out;
            // MessageBox.Show writes to standard output here, so the shown message is captured.
            Console.SetOut(output);
            try
            {
                Play(app, moves);
            }
            finally
            {
                // Restoring in finally means a failing move leaves no later test writing into this
                // buffer.
                Console.SetOut(console);
            }

            // There is exactly one GameFinished event over the whole game.
            Assert.Equal(new[] { outcome }, outcomes);
            // The message is the outcome's name, such as "Win", followed by one newline.
            Assert.Equal(outcome + Environment.NewLine, output.ToString());
        }

        [Fact]
        public void NewGameStartsAFreshBoard()
        {
            var app = Plugin.Start("DefaultEnglish=true");
            var board = (PegBoard)app.RootVisual;
            var outcomes = new List<Outcome>();
            board.GameFinished += (sender, e) => outcomes.Add(e.Outcome);
            Play(app, "13-33 21-23");

            board.StartEnglishVersion();
            Assert.Equal(33, LayoutRoot(app).Children.OfType<PegHole>().Count());
            Assert.Equal(32, Pegs(app).Count);
            // 65 = 33 holes + 32 pegs, so nothing of the old game stays in the grid.
            Assert.Equal(65, LayoutRoot(app).Children.Count);
            // The new game's dead end is found: no peg of the old game is still counted.
            Play(app, "31-33 34-32 13-33 43-23 36-34 63-43");
            Assert.Equal(new[] { Outcome.Lose }, outcomes);

            board.StartEuropeanVersion();
            Assert.Equal(37, LayoutRoot(app).Children.OfType<PegHole>().Count());
            Assert.Equal(36, Pegs(app).Count);
            // 73 = 37 holes + 36 pegs.
            Assert.Equal(73, LayoutRoot(app).Children.Count);
        }
    }
}
