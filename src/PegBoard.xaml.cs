/*
 * Runs a peg solitaire board as a draggable grid. The board holds the English (32 pegs) or
 * European (36 pegs) layout in a 7×7 nullable array. It draws a hole for each playable cell and an
 * orb for each peg. A mouse-down on a peg starts a drag, and mouse-move shifts the peg by the
 * pointer's change. On mouse-up, CheckMove decides whether the drop is a legal jump; if so, the
 * array and the visuals are updated together and the game state is checked. A finished game raises
 * GameFinished and shows a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace SLPegSolitaire
{
    public partial class PegBoard : UserControl
    {
        /// <summary>
        /// Indexed [row, column]: null is a cell with no hole, false is an empty hole and true is a
        /// hole with a peg; every move check and board rebuild reads this array.
        /// </summary>
        private bool? [,] _cells;
        /// <summary>
        /// The orbs currently on the board; hit tests and RemoveOrb use membership here to tell
        /// pegs apart from holes and other children of LayoutRoot.
        /// </summary>
        private List<Orb> _pegs = new List<Orb>();
        /// <summary>
        /// Rises by one at each drag start so the peg picked up last draws above all others.
        /// </summary>
        private int _zIndex = 100;

        public event EventHandler<GameStateEventArgs> GameFinished;

        public bool DefaultEnglish { get; set; }

        public PegBoard()
        {
            InitializeComponent();
            // Registered with handledEventsToo set to true so the board still sees presses and
            // releases that a child element has already marked handled.
            base.AddHandler(PegBoard.MouseLeftButtonDownEvent, new MouseButtonEventHandler(LayoutRoot_MouseLeftButtonDown), true);
            base.AddHandler(PegBoard.MouseLeftButtonUpEvent, new MouseButtonEventHandler(LayoutRoot_MouseLeftButtonUp), true);
            MouseMove += LayoutRoot_MouseMove;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Read when the control loads, so it must be set before then to choose the starting
            // layout.
            if (DefaultEnglish)
            {
                StartEnglishVersion();
            }
            else
            {
                StartEuropeanVersion();
            }
        }

        public void StartEnglishVersion()
        {
            LoadEnglishSolitaire();
            PrepareBoard();
        }

        public void StartEuropeanVersion()
        {
            LoadEuropeanSolitaire();
            PrepareBoard();
        }

        private void LoadTestSolitaire()
        {
            _cells = new bool?[7, 7]
                         { { null, null, false, false, false, null, null},
                           { null, null, false, false, false, null, null},
                           { false, false, false, false, false, false, false},
                           { false, true, true, false, false, false, false},
                           { false, false, false, false, false, false, false},
                           { null, null, false, false, false, null, null},
                           { null, null, false, false, false, null, null}
                         };

        }

        private void LoadEnglishSolitaire()
        {
            _cells = new bool?[7, 7]
                         { { null, null, true, true, true, null, null},
                           { null, null, true, true, true, null, null},
                           { true, true, true, true, true, true, true},
                           { true, true, true, false, true, true, true},
                           { true, true, true, true, true, true, true},
                           { null, null, true, true, true, null, null},
                           { null, null, true, true, true, null, null}
                         };

        }

        private void LoadEuropeanSolitaire()
        {
            _cells = new bool?[7, 7]
                         { { null, null, true, true, true, null, null},
                           { null, true, true, true, true, true, null},
                           { true, true, true, true, true, true, true},
                           { true, true, true, false, true, true, true},
                           { true, true, true, true, true, true, true},
                           { null, true, true, true, true, true, null},
                           { null, null, true, true, true, null, null}
                         };

        }


        /// <summary>
        /// Rebuilds the visuals from _cells: each non-null cell gets a hole sized to 7% of the
        /// control, then UpdatePegs adds the orbs. Holes are added first, so orbs later in the
        /// child list draw over them.
        /// </summary>
        private void PrepareBoard()
        {
            LayoutRoot.Children.Clear();
            for (int column = 0; column < 7; column++)
            {
                for (int row = 0; row < 7; row++)
                {
                    if (_cells[row, column] != null)
                    {
                        var hole = new PegHole();
                        hole.Width = this.Width * 0.07;
                        hole.Height = this.Height * 0.07;
                        Grid.SetRow(hole, row);
                        Grid.SetColumn(hole, column);
                        LayoutRoot.Children.Add(hole);
                    }
                }
            }

            UpdatePegs();
        }

        /// <summary>
        /// Adds an orb sized to 10% of the control for each true cell and records it in _pegs; it
        /// clears _pegs but not LayoutRoot's children.
        /// </summary>
        public void UpdatePegs()
        {
            _pegs.Clear();
            for (int column = 0; column < 7; column++)
            {
                for (int row = 0; row < 7; row++)
                {
                    if (_cells[row, column] == true)
                    {
                        var orb = new Orb();
                        orb.Width = this.Width * 0.1;
                        orb.Height = this.Height * 0.1;
                        orb.Effect = new DropShadowEffect();
                        Grid.SetRow(orb, row);
                        Grid.SetColumn(orb, column);
                        LayoutRoot.Children.Add(orb);
                        _pegs.Add(orb);
                    }
                }
            }
        }


        /// <summary>
        /// A win needs exactly one peg left on the centre cell (3,3); a lone peg elsewhere has no
        /// jump and falls through to Lose. Otherwise the game continues while any peg has a legal
        /// jump.
        /// </summary>
        private Outcome CheckGameState()
        {
            if (_pegs.Count == 1)
            {
                var peg = _pegs[0];
                    if (Grid.GetRow(peg) == 3 && Grid.GetColumn(peg) == 3)
                    {
                        return Outcome.Win;
                    }
            }

            foreach (var peg in _pegs)
            {
                if (HasValidMove(peg))
                {
                    return Outcome.Continue;
                }
            }

            return Outcome.Lose;
        }

        private bool ShowOutcome(Outcome gameState)
        {
            MessageBox.Show(gameState.ToString());
            return true;
        }

        /// <summary>
        /// Tries the four cells two steps away, each through CheckMove, which returns a non-empty
        /// key only when the cell between holds a peg and the target is an empty hole. For example,
        /// a peg at (3,1) with a peg at (3,2) and (3,3) empty has a move to the right.
        /// </summary>
        private bool HasValidMove(Orb peg)
        {
            const int pegDistance = 2;

            var pegCell = new CellKey()
                    { Row = Grid.GetRow(peg),
                      Column = Grid.GetColumn(peg)
                      };

            var up = new CellKey()
                    { Row = pegCell.Row - pegDistance,
                      Column = pegCell.Column
                      };

            var down = new CellKey()
                    { Row = pegCell.Row + pegDistance,
                      Column = pegCell.Column
                      };

            var left = new CellKey()
                    { Row = pegCell.Row,
                      Column = pegCell.Column - pegDistance
                      };

            var right = new CellKey()
                    { Row = pegCell.Row,
                      Column = pegCell.Column + pegDistance
                      };

            if (CheckMove(pegCell, up).IsEmpty())
            {
                if (CheckMove(pegCell, down).IsEmpty())
                {
                    if (CheckMove(pegCell, left).IsEmpty())
                    {
                        if (CheckMove(pegCell, right).IsEmpty())
                        {
                            return false;
                        }
                    }
                }

            }

            return true;
        }

        private CellKey GetCellKeyFromHostPoint(Point pt)
        {
            // Converts the host-relative point into this control's own coordinates; points to the
            // left of or above the board give Empty.
            var relativePt = TransformToVisual(null).Inverse.Transform(pt);
            if (relativePt.X < 0 || relativePt.Y < 0)
            {
                return CellKey.Empty;
            }

            // Sums column widths until the total reaches X. With 50-pixel columns and X = 120, the
            // totals run 50, 100, 150, so the result is column 2; running past the last column
            // gives Empty.
            int column = 0;
            double columnWidth = LayoutRoot.ColumnDefinitions[column].ActualWidth;
            while (columnWidth < relativePt.X)
            {
                column++;
                if (column >= LayoutRoot.ColumnDefinitions.Count)
                {
                    return CellKey.Empty;
                }
                columnWidth += LayoutRoot.ColumnDefinitions[column].ActualWidth;
            }

            int row = 0;
            double rowHeight = LayoutRoot.RowDefinitions[row].ActualHeight;
            while (rowHeight < relativePt.Y)
            {
                row++;
                if (row >= LayoutRoot.RowDefinitions.Count)
                {
                    return CellKey.Empty;
                }
                rowHeight += LayoutRoot.RowDefinitions[row].ActualHeight;
            }

            return new CellKey() { Row = row, Column = column };
        }

        /// <summary>
        /// Returns the jumped-over cell when moving from `from` to `to` is a legal jump, else
        /// CellKey.Empty. The target must lie on the board and be an empty hole, exactly two cells
        /// away in a straight line, with a peg in between.
        /// </summary>
        private CellKey CheckMove(CellKey from, CellKey to)
        {
            if (to.Column < 0 || to.Column > 6)
            {
                return CellKey.Empty;
            }

            if (to.Row < 0 || to.Row > 6)
            {
                return CellKey.Empty;
            }

            if (_cells[to.Row, to.Column] == true ||
                _cells[to.Row, to.Column] == null)
            {
                return CellKey.Empty;
            }

            // Example: from (1,3) to (3,3) gives direction +1, so the cell checked and returned is
            // (2,3).
            if (from.Column == to.Column)
            {
                int column = from.Column;
                if (Math.Abs(to.Row - from.Row) == 2)
                {
                    int direction = Math.Sign(to.Row - from.Row);
                    int row = from.Row + direction;
                    if (_cells[row, column] == false ||
                        _cells[row, column] == null)
                    {
                        return CellKey.Empty;
                    }

                    return new CellKey { Row = row, Column = column };
                }
            }

            if (from.Row == to.Row)
            {
                int row = from.Row;
                if (Math.Abs(to.Column - from.Column) == 2)
                {
                    int direction = Math.Sign(to.Column - from.Column);
                    int column = from.Column + direction;
                    if (_cells[row, column] == false ||
                        _cells[row, column] == null)
                    {
                        return CellKey.Empty;
                    }

                    return new CellKey { Row = row, Column = column };
                }
            }

            return CellKey.Empty;
        }

        /// <summary>
        /// Walks the children from the end and removes only the first tracked orb found at the
        /// cell, both from the visual tree and from _pegs, so the two stay in step.
        /// </summary>
        private void RemoveOrb(CellKey cell)
        {
            for (int i = LayoutRoot.Children.Count - 1; i >= 0; i--)
            {
                var peg = LayoutRoot.Children[i];
                if (_pegs.Contains(peg as Orb) && 
                    Grid.GetRow(peg as FrameworkElement) == cell.Row &&
                    Grid.GetColumn(peg as FrameworkElement) == cell.Column) 
                {
                    LayoutRoot.Children.Remove(peg);
                    _pegs.Remove(peg as Orb);
                    break;
                }
            }
        }

        /// <summary>
        /// Drag state: the peg being moved, the last pointer position for delta tracking, whether a
        /// drag is active, and the cell it started from.
        /// </summary>
        Orb _dragPeg;
        Point _lastDragPosition;
        bool _dragging;
        CellKey _startDragCell;

        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var pt = e.GetPosition(null);
            // Hit-tests everything under the pointer within LayoutRoot and takes the first element
            // that is a tracked peg, so pressing on an empty hole starts no drag.
            var children = VisualTreeHelper.FindElementsInHostCoordinates(pt, LayoutRoot);
            foreach (var child in children)
            {
                if (_pegs.Contains(child as Orb))
                {
                        _dragPeg = child as Orb;
                        Canvas.SetZIndex(_dragPeg, _zIndex++);
                        _lastDragPosition = pt;
                        _dragging = true;
                        // Capturing the mouse keeps move and release events coming to the board
                        // even when the pointer leaves it mid-drag.
                        CaptureMouse();
                        _startDragCell = GetCellKeyFromHostPoint(pt);
                    break;
                }
            }
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragging)
            {
                var pt = e.GetPosition(null);
                CellKey endCell = GetCellKeyFromHostPoint(pt);
                // The drop cell comes from the release point, not from where the orb is drawn, so
                // a drop outside the grid yields Empty and no move.
                var cellToRemove = CheckMove(_startDragCell, endCell);
                if (!cellToRemove.IsEmpty())
                {
                    Grid.SetColumn(_dragPeg, endCell.Column);
                    Grid.SetRow(_dragPeg, endCell.Row);

                // All three cells change together with the visuals: the start cell empties, the
                // target fills and the jumped cell empties, matching the orb just moved and the
                // one removed.
                _cells[_startDragCell.Row, _startDragCell.Column] = false;
                _cells[endCell.Row, endCell.Column] = true;
                _cells[cellToRemove.Row, cellToRemove.Column] = false;

                RemoveOrb(cellToRemove);

                // Checked only after a successful jump, so a failed drop never ends the game.
                var gameState = CheckGameState();
                if (gameState != Outcome.Continue)
                {
                    // Subscribers are notified before the message box is shown.
                    OnGameFinished(new GameStateEventArgs { Outcome = gameState });
                    ShowOutcome(gameState);
                }
                }

                // Clears the offset built up during the drag so the peg sits in its grid cell, the
                // new cell after a legal jump or its start cell otherwise.
                _dragPeg.TranslateTransform.X = 0;
                _dragPeg.TranslateTransform.Y = 0;
                _dragging = false;
                this.ReleaseMouseCapture();
            }
        }
        

        /// <summary>
        /// Raises GameFinished only when there is at least one subscriber.
        /// </summary>
        protected void OnGameFinished(GameStateEventArgs e)
        {
            if (this.GameFinished != null)
            {
                this.GameFinished(this, e);
            }
        }

        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragging)
            {
                // Applies only the change since the last move event and adds it to the peg's
                // translation, so the peg keeps the same offset from the pointer it had at
                // pick-up.
                var pt = e.GetPosition(null);
                var deltaX = pt.X - _lastDragPosition.X;
                var deltaY = pt.Y - _lastDragPosition.Y;
                _lastDragPosition = pt;
                _dragPeg.TranslateTransform.X += deltaX;
                _dragPeg.TranslateTransform.Y += deltaY;
            }
        }
    }
}
