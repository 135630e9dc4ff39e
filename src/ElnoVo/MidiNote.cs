/*
 * Plain record of one note's name, timing, pitch, repeat, sequence and length values.
 */
namespace ElnoVo
{
    internal struct MidiNote
    {
        public string name;
        public float time;
        public float tone;
        public int repeat;
        public int sequent;
        public float length;
    }
}
