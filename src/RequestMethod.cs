/*
 * String keys for requests about page readiness, page change, play state and current time.
 */
using UnityEngine;

public class RequestMethod
{
    public static string CheckPageResource = "is_page_ready";

    public static string ChangePage = "current_page";

    public static string ChangePlayState = "play_state";

    public static string CurrentTime = "currenttime";
}
