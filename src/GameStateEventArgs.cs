using System;

namespace SLPegSolitaire
{
    /// <summary>
    /// Game state event arguments
    /// </summary>
    public class GameStateEventArgs : EventArgs
    {
        /// <summary>
        /// The current outcome of the game
        /// </summary>
        public Outcome Outcome { get; set; }
    }
}
