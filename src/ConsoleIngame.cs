/*
 * Debug console that captures Unity log messages through the log callback. While show is true, it
 * draws them in a draggable IMGUI window, and it appends each message to logs.ini in the
 * persistent data path. OnEnable registers the callback and deletes the previous file, so the file
 * holds only messages logged since the last enable; OnDisable unregisters it. HandleLog fills the
 * list that ConsoleWindow draws, and ShowLog_Click toggles the window.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

public class ConsoleIngame : MonoBehaviour
{
    /// <summary>
    /// Color for each log type. Every type has an entry, though HandleLog never stores warnings.
    /// </summary>
    private readonly static Dictionary<LogType, Color> logTypeColors = new Dictionary<LogType, Color> {
		{ LogType.Assert, Color.white },
		{ LogType.Error, Color.red },
		{ LogType.Exception, Color.red },
		{ LogType.Log, Color.white },
		{ LogType.Warning, Color.yellow },
	};

	private const int margin = 0;

	private List<Log> logs = new List<Log>();
	private Vector2 scrollPosition;
	public bool show;
	private bool collapse;
    public string scenename;
    

    bool isAuto = true;
	// Visual elements:

	private Rect windowRect = new Rect(0, 0, Screen.width, Screen.height/2);
	/// <summary>
	/// Drag handle covering the top 20 pixels, wide enough to span any window width.
	/// </summary>
	private Rect titleBarRect = new Rect(0, 0, 10000, 20);
	private GUIContent clearLabel = new GUIContent("Clear", "Clear the contents of the console.");
	private GUIContent collapseLabel = new GUIContent("Collapse", "Hide repeated messages.");
    private GUIContent AutoLabel = new GUIContent("Auto Bottom", "Auto Scroll.");

    void OnEnable()
	{
		Application.RegisterLogCallback(HandleLog);
      


        if (File.Exists(Application.persistentDataPath + "/logs.ini"))
        {
            File.Delete(Application.persistentDataPath + "/logs.ini");
        }
    }

	void OnDisable()
	{
		Application.RegisterLogCallback(null);
	}

	void OnGUI()
	{
        if (!show)
            return;

        // The returned rect is stored back so a drag persists between frames; 123456 is the window
        // id.
        windowRect = GUILayout.Window(123456, windowRect, ConsoleWindow, "Console");

    }

    void ConsoleWindow(int windowID)
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        // Iterate through the recorded logs.
        for (int i = 0; i < logs.Count; i++)
        {
            var log = logs[i];

            if (collapse)
            {
                // Collapse hides only a message equal to the one right before it, comparing text
                // that includes the type prefix. Repeats separated by another message still show.
                var matchingPrevious = i > 0 && log.message == logs[i - 1].message;
                if (matchingPrevious)
                {
                    continue;
                }
            }

            GUI.contentColor = logTypeColors[log.type];
            GUILayout.Label(log.message + "\n" + log.stackTrace);

        }
        GUILayout.EndScrollView(); // End our scroll view that is inside of our window

        GUI.contentColor = Color.white;

        GUILayout.BeginHorizontal();
        {
            if (GUILayout.Button(clearLabel))
            {
                logs.Clear();
            }
            GUILayoutOption[] autoOptions = new GUILayoutOption[] { GUILayout.ExpandWidth(false), GUILayout.Width(100) };
            isAuto = GUILayout.Toggle(isAuto, AutoLabel, autoOptions);
            collapse = GUILayout.Toggle(collapse, collapseLabel, GUILayout.ExpandWidth(false));
        }
        GUILayout.EndHorizontal();

        // Allow the window to be dragged by its title bar.
        GUI.DragWindow(titleBarRect);
    }

    /// <summary>
    /// Records a log from the log callback.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="stackTrace">Trace of where the message came from.</param>
    /// <param name="type">Type of message (log, error, exception, assert).</param>
    void HandleLog(string message, string stackTrace, LogType type)
    {
        // Warnings are left out of both the list and the file.
        if (type == LogType.Log || type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
        {
           
            logs.Add(new Log()
            {
                message = "[" + type.ToString() + "]" + message,
                stackTrace = stackTrace,
                type = type,
            });
            // The scroll view clamps Infinity to its bottom, keeping the newest entry in view.
            if (isAuto)
                scrollPosition.y = Mathf.Infinity;

            SaveLog(message);
        }



    }
    /// <summary>
    /// Opens the file, appends one line and closes it for each message. Only the message text is
    /// written, without type prefix or stack trace.
    /// </summary>
    void SaveLog(string text)
    {
        DateTime today = System.DateTime.Now;

        StreamWriter SW;
        SW = File.AppendText(Application.persistentDataPath + "/logs.ini");
        SW.WriteLine(text);
        SW.Close();

     }
    private struct Log
    {
        public string message;
        public string stackTrace;
        public LogType type;
    }

    public void ShowLog_Click()
    {
        show = !show;
    }
}
