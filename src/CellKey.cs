namespace SLPegSolitaire
{
    public struct CellKey
    {
        /// <summary>
        /// Row of the cell key
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// Column of the cell key
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// The "no cell" marker uses -1 for both parts, since new CellKey() or default is row 0,
        /// column 0, a real cell that IsEmpty reports as not empty.
        /// </summary>
        public static CellKey Empty = new CellKey { Row = -1, Column = -1 };

        /// <summary>
        /// Checks if the cell key is the default (empty) key.
        /// </summary>
        public bool IsEmpty() { return Row == -1 && Column == -1; }

    }
}
