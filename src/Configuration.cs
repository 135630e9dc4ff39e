/*
 * Persistent singleton that starts the UTNotifications manager. Once the game finishes loading, it
 * marks the game as loaded, schedules reminder notifications on the first game, and passes the
 * load on to AnalyticHelper.
 */
using UnityEngine;
using UTNotifications;

public class Configuration : MonoBehaviour
{
    [HideInInspector]
    public bool gameloaded;


    public static Configuration instance = null;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }
    public void InitSettings()
    {


    }
    // Use this for initialization
    void Start()
    {
        Manager.Instance.OnNotificationClicked += (notification) =>
        {
        };

        Manager.Instance.Initialize(false);
    }

    private static Manager.OnNotificationClickedHandler hm;

    public void GameLoaded(bool isFirstGame = false)
    {
        gameloaded = true;
        InitSettings();
        if (isFirstGame)
        {
            ScheduleNotification();
        }
        // AnalyticHelper.instance must already be set by its Awake before this runs.
        AnalyticHelper.instance.GameLoaded(isFirstGame);
    }



    public static void ScheduleNotification()
    {
        string name = Application.productName;
        // The SetupNotification flag makes this run once per install, and cancelling first clears
        // any earlier schedule.
        if (PlayerPrefs.GetInt("SetupNotification", 0) == 0)
        {
            string message = LocalizationManager.instance.GetString("PUSH_1");
            string message_2 = LocalizationManager.instance.GetString("PUSH_2");
            string message_3 = LocalizationManager.instance.GetString("PUSH_3");
            Manager.Instance.CancelAllNotifications();
            // Delays are in seconds: one reminder after 1 day (id 1), then three reminders
            // repeating every 9 days that start at days 3, 6 and 9. After day 1, one arrives every
            // 3 days, rotating PUSH_2, PUSH_3 and PUSH_1.
            Manager.Instance.ScheduleNotification(TimeUtils.DaysToSeconds(1), name, message, 1);
            Manager.Instance.ScheduleNotificationRepeating(TimeUtils.DaysToSeconds(3), TimeUtils.DaysToSeconds(9), name, message_2, 2);
            Manager.Instance.ScheduleNotificationRepeating(TimeUtils.DaysToSeconds(6), TimeUtils.DaysToSeconds(9), name, message_3, 3);
            Manager.Instance.ScheduleNotificationRepeating(TimeUtils.DaysToSeconds(9), TimeUtils.DaysToSeconds(9), name, message, 4);
            PlayerPrefs.SetInt("SetupNotification", 1);
        }
    }
}
