namespace Zalnodor.Music.Database.DAP.DapBuilder
{
    /// <summary>
    /// One extended browse table as DapWriter lists it: pointer, record size, record count and the
    /// records themselves.
    /// </summary>
    public class cn<TPointer, TSize, TCount, TInfos>
    {
        public readonly TPointer Pointer;
        public readonly TSize Size;
        public readonly TCount Count;
        public readonly TInfos Infos;

        public cn(TPointer pointer, TSize size, TCount count, TInfos infos)
        {
            Pointer = pointer;
            Size = size;
            Count = count;
            Infos = infos;
        }
    }
}
