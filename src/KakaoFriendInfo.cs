/*
 * Plain public-field data holder for one friend entry: id, profile, app registration and messaging
 * flags.
 */
using UnityEngine;

public class KakaoFriendInfo
{
    public long id;
    public string uuid;
    public bool app_registered;
    public string profile_nickname;
    public string profile_thumbnail_image;
    public string talk_os;
    public bool allowed_msg;
}
