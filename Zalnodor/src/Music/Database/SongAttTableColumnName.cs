namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Helpers for the value columns of the song attribute table.
    /// </summary>
    public static class SongAttTableColumnName
    {
        /// <summary>
        /// Packs the values for INT_VALUE1 to INT_VALUE4 in column order.
        /// </summary>
        public static int[] MakeSongAttIntValue(int value1, int value2, int value3, int value4)
        {
            return new int[] { value1, value2, value3, value4 };
        }
    }
}
