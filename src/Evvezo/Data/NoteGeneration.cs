using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Evvezo.Data
{
    /// <summary>
    /// Reads a song's note sheet (the .bin beside its .mp3). The sheet is UTF-8 text:
    ///
    ///   NOTESHEET 1                  first line, names the format
    ///   # text                       a comment; blank lines are skipped too
    ///   [Easy]                       a section per Difficulty: [Easy], [Normal], [Hard]
    ///   2.5,1,0,0,3,0                one note a line: timeAppear,stringIndex,type,nodeID,noteOrder,numberNoteID
    ///
    /// timeAppear is in seconds (invariant culture); the other fields are integers. Notes at the same
    /// timeAppear form one group, in their order in the file. Each section must hold at least one note.
    /// </summary>
    public static class NoteGeneration
    {
        const string Header = "NOTESHEET 1";

        public static void LoadFileContent(byte[] data, Difficulty difficulty, Action<List<NoteData>> onSuccess, Action<string> onError)
        {
            if (data == null || data.Length == 0)
            {
                onError("no note sheet data");
                return;
            }

            string[] lines = Encoding.UTF8.GetString(data).TrimStart('\uFEFF').Split('\n');
            if (lines[0].Trim() != Header)
            {
                onError("not a note sheet (the first line is not \"" + Header + "\")");
                return;
            }

            List<NoteData> notes = null;
            string section = null;
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line[0] == '#')
                    continue;
                if (line[0] == '[')
                {
                    section = line.Trim('[', ']');
                    if (section == difficulty.ToString())
                        notes = new List<NoteData>();
                    continue;
                }
                if (section != difficulty.ToString())
                    continue;

                string[] f = line.Split(',');
                NoteData note = new NoteData();
                if (f.Length != 6
                    || !float.TryParse(f[0], NumberStyles.Float, CultureInfo.InvariantCulture, out note.timeAppear)
                    || !int.TryParse(f[1], out note.stringIndex) || !int.TryParse(f[2], out note.type)
                    || !int.TryParse(f[3], out note.nodeID) || !int.TryParse(f[4], out note.noteOrder)
                    || !int.TryParse(f[5], out note.numberNoteID))
                {
                    onError("line " + (i + 1) + " is not a note: " + line);
                    return;
                }
                notes.Add(note);
            }

            if (notes == null || notes.Count == 0)
            {
                onError("the note sheet has no " + difficulty + " notes");
                return;
            }
            onSuccess(notes);
        }
    }
}
