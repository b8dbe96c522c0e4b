/*
 * Wraps the notification manager. On Start it subscribes to the registration-id and
 * notification-click events, then initializes the manager. Local notifications are scheduled and
 * cancelled by the integer value of PushId, and scheduling first checks the player's per-category
 * setting. CheckPushId sends the registration id to the server once and records that in an
 * encrypted preference flag, so later calls do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UTNotifications;
using RennoTro;
using static TangentFramework.HttpNetwork;

public class PushHelper : MonoBehaviour
{
    // 서버와 약속된 푸시 ID를 서버 깔끔하게 처리하기 위해 +1 + 2 + 3 이것으로 처리한다.(0번 제외, 0번은 non-classified 예약으로 사용한다.)
    public enum PushId
    {
        FreeDrawTreasure = 1,   // 무료 보석 상자
        FreeDrawCharacter = 2,  // 무료 캐릭터 상자
        UseStamina = 3,          // 스테미나는 120뿐이라는 메시지용
        UseStamina2 = 4,       // 스테미나를 이만큼이나 회복했습니다.
    }

    /// <summary>
    /// Stays null until a registration event delivers a non-empty id.
    /// </summary>
    string m_PushId = null;
    Dictionary<int, DateTime> schedulePushTime = new Dictionary<int, DateTime>();

    // Use this for initialization
    void Start()
    {
        Manager uniPushHelperInstance = Manager.Instance;
        uniPushHelperInstance.OnSendRegistrationId += SendRegistrationId;
        uniPushHelperInstance.OnNotificationClicked += OnNotificationClicked;

        // The handlers are attached before Initialize, so a registration event raised during
        // initialization reaches SendRegistrationId.
        Initialize();
    }

    void OnNotificationClicked(ReceivedNotification notification)
    {
        GAHelper.StageIsChanged("OnNotificationClicked");
        // Detaches after the first click, so later clicks are not reported by this instance.
        Manager.Instance.OnNotificationClicked -= OnNotificationClicked;
    }

    protected void SendRegistrationId(string providerName, string registrationId)
    {
        if (!string.IsNullOrEmpty(registrationId))
        {
            m_PushId = registrationId;
            // Detaches only on a non-empty id; an empty id keeps the handler attached to wait for
            // a later event.
            Manager.Instance.OnSendRegistrationId -= SendRegistrationId;
        }
    }

    protected void Initialize()
    {
        Manager pushHelperInstance = Manager.Instance;
        bool bResult = pushHelperInstance.Initialize(true, 0, false);
    }

    public void CreateScheduledNotifications(int InSeconds, string title, string msg, PushId NotificationId, IDictionary<string, string> userData = null, string notificationProfile = null)
    {
        // Local Notification 에 대한 Push Setting이 Off 일 경우 대응 로직
        // 진행중인 푸시 제거 하지않고, return 시킴으로서 푸시 알림을 막고 추후 On 시켰을 때를 대비함.
        bool sendNotification = checkSendNotification(NotificationId);
        if (!sendNotification)
        {
            return;
        }

        // The enum value is used as the notification id, so CancleScheduleNotification with the
        // same PushId targets this notification.
        int notificationConfigId = (int)NotificationId;

        Manager.Instance.ScheduleNotification(InSeconds, title, msg, notificationConfigId, userData, notificationProfile);
    }


    bool checkSendNotification(PushId NotificationId)
    {
        switch (NotificationId)
        {
            case PushId.FreeDrawTreasure:
            case PushId.FreeDrawCharacter:
                return MonoSingleton<PlayerData>.instance.LocalPushFreeDraw;
            case PushId.UseStamina:
            case PushId.UseStamina2:
                return MonoSingleton<PlayerData>.instance.LocalPushStamina;
            // Values outside the four named ids are always allowed.
            default:
                return true;
        }
    }

    public void CancleScheduleNotification(PushId NotificationId)
    {
        int notificationConfigId = (int)NotificationId;

        Manager.Instance.CancelNotification(notificationConfigId);
    }

    public void CheckPushId()
    {
        if (string.IsNullOrEmpty(m_PushId))
            return;

        // Sends the id only when it differs from the id stored for the player and the flag is
        // still 0. With the flag at 0, a stored "" and a device id "abc", SetPushID("abc") runs
        // and its callback sets the flag to 1, so later calls skip. If the ids already match, the
        // flag is set at once.
        if (!MonoSingleton<PlayerData>.instance.m_PushId.Equals(m_PushId) &&
            UTIL.PreGetIntWithDecrypt("PushId", 0) == 0)
        {
            string realPushId = m_PushId == null ? string.Empty : m_PushId;
            MonoSingleton<PlayerDataMgr>.instance.SetPushID(realPushId, (p1, success1) => { UTIL.PreSetIntWithEncrypt("PushId", 1); });
        }
        else
            UTIL.PreSetIntWithEncrypt("PushId", 1);
    }

    public string GetPushId()
    {
        // Returns null until registration has supplied an id.
        return m_PushId;
    }
}
