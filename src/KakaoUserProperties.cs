/*
 * Plain public-field holder for a user's nickname, image strings and message-block flag.
 */
using UnityEngine;

public class KakaoUserProperties
{
    public string msg_blocked;
    public string nickname;
    public string profile_image;
    public string thumbnail_image;
}
