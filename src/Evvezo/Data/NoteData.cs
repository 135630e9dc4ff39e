namespace Evvezo.Data
{
    public enum Difficulty
    {
        Easy,
        Normal,
        Hard
    }

    /// <summary>
    /// One note of a song's note sheet.
    /// </summary>
    public class NoteData
    {
        public float timeAppear;
        public int stringIndex;
        public int type;
        public int nodeID;
        public int noteOrder;
        public int numberNoteID;
    }
}
