/*
 * Serializable record of one note. The JSON constructor reads each field by key, truncating the
 * number to int wherever the field is an int, and always starts RoadId at 0.
 */
using System;

[Serializable]
public class MNote
{
    public int NoteOrder;
    public float TimeAppear;
    public float Duration;
    public string Type;
    public int NodeID;
    public int StringIndex;
    public bool IsSlash;
    public bool IsShake;
    public int NumberNoteId;
    public int RoadId;

    public MNote()
    {
    }

    public MNote(JSONObject json)
    {
        NoteOrder = (int)json.GetField("noteOrder").f;
        TimeAppear = json.GetField("timeAppear").f;
        Duration = json.GetField("duration").f;
        Type = json.GetField("type").str;
        NodeID = (int)json.GetField("nodeID").f;
        StringIndex = (int)json.GetField("stringIndex").f;
        // Boolean.Parse takes the field's text and throws FormatException unless it reads true or
        // false.
        IsSlash = Boolean.Parse(json.GetField("isSlash").ToString());
        IsShake = Boolean.Parse(json.GetField("isShake").ToString());
        NumberNoteId = (int)json.GetField("numberNoteID").f;
        // RoadId is not read from the JSON.
        RoadId = 0;
    }
}
