using System.Collections.Generic;
using System.IO;
using NAudio.Midi;

namespace ElnoVo
{
    /// <summary>
    /// Reads the notes of a standard MIDI file (NAudio.Midi) in time order. A note's time and length are in
    /// seconds through the file's tempo map (120 bpm until the first tempo change).
    /// </summary>
    internal static class MidiReader
    {
        public static List<MidiNote> Read(byte[] data)
        {
            MidiFile file = new MidiFile(new MemoryStream(data), false);

            // Tempo map: (tick, seconds at that tick, seconds per tick from there on).
            List<TempoEvent> tempos = new List<TempoEvent>();
            List<NoteOnEvent> ons = new List<NoteOnEvent>();
            for (int t = 0; t < file.Tracks; t++)
            {
                foreach (MidiEvent e in file.Events[t])
                {
                    if (e is TempoEvent)
                        tempos.Add((TempoEvent)e);
                    else if (e is NoteOnEvent && !MidiEvent.IsNoteOff(e))
                        ons.Add((NoteOnEvent)e);
                }
            }
            tempos.Sort((a, b) => a.AbsoluteTime.CompareTo(b.AbsoluteTime));
            ons.Sort((a, b) => a.AbsoluteTime != b.AbsoluteTime ? a.AbsoluteTime.CompareTo(b.AbsoluteTime) : a.NoteNumber.CompareTo(b.NoteNumber));

            List<long> mapTicks = new List<long> { 0 };
            List<double> mapSeconds = new List<double> { 0 };
            List<double> mapRates = new List<double> { 0.5 / file.DeltaTicksPerQuarterNote };
            foreach (TempoEvent tempo in tempos)
            {
                int last = mapTicks.Count - 1;
                mapSeconds.Add(mapSeconds[last] + (tempo.AbsoluteTime - mapTicks[last]) * mapRates[last]);
                mapTicks.Add(tempo.AbsoluteTime);
                mapRates.Add(tempo.MicrosecondsPerQuarterNote / 1000000.0 / file.DeltaTicksPerQuarterNote);
            }
            System.Func<long, double> seconds = tick =>
            {
                int i = mapTicks.Count - 1;
                while (mapTicks[i] > tick)
                    i--;
                return mapSeconds[i] + (tick - mapTicks[i]) * mapRates[i];
            };

            List<MidiNote> notes = new List<MidiNote>();
            for (int i = 0; i < ons.Count; i++)
            {
                NoteOnEvent on = ons[i];
                MidiNote note = new MidiNote();
                note.name = on.NoteName;
                note.time = (float)seconds(on.AbsoluteTime);
                note.tone = on.NoteNumber;
                note.length = on.OffEvent != null ? (float)(seconds(on.OffEvent.AbsoluteTime) - note.time) : 0f;
                note.sequent = i;
                // How many notes before this one start at the same time (a chord).
                note.repeat = i > 0 && ons[i - 1].AbsoluteTime == on.AbsoluteTime ? notes[i - 1].repeat + 1 : 0;
                notes.Add(note);
            }
            return notes;
        }
    }
}
