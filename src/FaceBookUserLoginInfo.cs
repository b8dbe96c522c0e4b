/*
 * Holds a Facebook user id copied from another instance.
 */
using System;

[Serializable]
public class FaceBookUserLoginInfo
{
    public string user_id;
    public FaceBookUserLoginInfo(FaceBookUserLoginInfo value)
    {
        user_id = value.user_id;

    }

}
