/*
 * Runs a popup in which the player picks platform friends to send a boast message about the
 * character currently selected in StageSetCharacter. Opening with a "Type" entry resets the
 * selection and fills the friend list. GameDefine.DynamicScrollOn decides whether the list uses a
 * recycling LoopVerticalScrollRect or a pooled ListItemManager. Selection changes arrive through
 * the static m_AddAndRemoveFriends delegate, which init wires to AddAndRemoveFriends; that method
 * applies the message and config limits, pushes the full or not-full state to the items, and
 * enables the send button only while something is selected. Send hands the selection to the
 * StagePopupBoast popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RennoTro;
using UnityEngine;
using UnityEngine.UI;
public class StageBoastRareCharacter : Stage
{
     private ItemInfo m_ItemInfo;
     public Text sp_txt_Title { get; set; }
     public Text sp_txt_Info { get; set; }
     public Text sp_txt_Info2 { get; set; }
     public Text sp_txt_Info3 { get; set; }
     public Text sp_txt_CancelBtnTitle { get; set; }
     public Text sp_txt_SendBtnTitle { get; set; }
     public Button sp_btn_SendBtn { get; set; }
     public GameObject sp_obj_Holder { get; set; }
     public GameObject sp_obj_ScrollView { get; set; }
     private LoopVerticalScrollRect scrollView;
     /// <summary>
     /// Friends chosen so far, in the order they were added; cleared on each opening with "Type"
     /// and by ClearUI, and read by both limit checks.
     /// </summary>
     private List<PlayerData.UserFriend> SelectUserFriends = new List<PlayerData.UserFriend>();
     public delegate void FriendsSelect(bool IsAdd, PlayerData.UserFriend friends);
     /// <summary>
     /// Static so list items can report a tick or untick without holding a reference to this popup;
     /// init adds AddAndRemoveFriends with +=, so every init call adds one more subscription.
     /// </summary>
     public static FriendsSelect m_AddAndRemoveFriends;
     /// <summary>
     /// Pool of list items used only when dynamic scrolling is off; items survive between openings
     /// and are rebound by NomalScrollInit.
     /// </summary>
     private ListItemManager<ListItemCharacterBoast> m_BoastList = new ListItemManager<ListItemCharacterBoast>();

     public override void init()
     {
          // The recycling scroll component is only used when GameDefine.DynamicScrollOn is set.
          scrollView = sp_obj_ScrollView.GetComponent<LoopVerticalScrollRect>();
          m_AddAndRemoveFriends += AddAndRemoveFriends;
          LocalInit();
          // Starts with the send button disabled and no selection, before any friend list has been
          // built.
          ClearUI();
     }

     public override void OnPopupOpened(Hashtable hash, Action<string> callback)
     {
          // Openings without a "Type" entry leave the list and the current selection untouched.
          if (hash.ContainsKey("Type"))
          {
               SelectUserFriends.Clear();
               sp_btn_SendBtn.interactable = false;
               m_ItemInfo = (ItemInfo)hash["Type"];
               // The same flag decides, everywhere in this class, whether items are reached
               // through the holder's children or through m_BoastList, so both paths must stay in
               // step.
               if (GameDefine.DynamicScrollOn)
               {
                    RefreshScroll();
               }
               else
               {
                    NomalScrollInit();
               }
               BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
          }
     }

     protected override void setVariable()
     {
     }

     public override void OnBtnClickEvent(GameObject go)
     {
          base.OnBtnClickEvent(go);
          switch (go.name)
          {
               // Cancel resets the selection and item marks before closing so the next opening
               // starts with nothing selected, then reports "No" to the opener.
               case "Button_Cancel":
                    ClearUI();
                    MonoSingleton<StageMgr>.instance.CloseCurPopup();
                    if (PopupCallback != null)
                    {
                         PopupCallback("No");
                    }
                    break;
               case "sp_btn_SendBtn":
                    // The boast popup receives the selected friends, the platform template id and
                    // the current character index widened to long.
                    MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupBoast", Hash(
                         "FriendsInfo", SelectUserFriends,
                         "TemplateId", PlatformHelper.kakao_gamemsg_boastTemplateId,
                         "Value", (long)StageSetCharacter.Instance.characterIndex), (obj) => { });
                    // After handing off, every item's selected mark is hidden and SelectNotFull is
                    // set back to true; the selection list and the send button state are left as
                    // they are.
                    if (GameDefine.DynamicScrollOn)
                    {
                         // GetComponentsInChildren without includeInactive returns only the active
                         // cells currently under the holder, which in a recycling scroll is the
                         // visible window rather than one cell per friend.
                         var _BoastItem = sp_obj_Holder.transform.GetComponentsInChildren<ListItemCharacterBoast>();
                         foreach (ListItemCharacterBoast item in _BoastItem)
                         {
                              item.sp_btn_Selected.gameObject.SetActive(false);
                              item.SelectNotFull = true;
                         }
                    }
                    else
                    {
                         for (int i = 0; i < m_BoastList.GetList().Count; i++)
                         {
                              m_BoastList.GetList()[i].sp_btn_Selected.gameObject.SetActive(false);
                              m_BoastList.GetList()[i].SelectNotFull = true;
                         }
                    }
                    break;
          }
     }

     /// <summary>
     /// 로컬라이징 텍스트 대입
     /// </summary>
     private void LocalInit()
     {
          sp_txt_Title.text = LocalizationMgr.GetMessage(11202);
          sp_txt_Info.text = LocalizationMgr.GetMessage(11203);
          sp_txt_Info2.text = LocalizationMgr.GetMessage(11204);
          sp_txt_Info3.text = LocalizationMgr.GetMessage(11205);
          sp_txt_CancelBtnTitle.text = LocalizationMgr.GetMessage(11206);
          sp_txt_SendBtnTitle.text = LocalizationMgr.GetMessage(11207);
     }

     /// <summary>
     /// 스크롤 갱신.
     /// </summary>
     private void RefreshScroll()
     {
          // Example: on the first opening with 10 friends the holder has no children, so Init
          // creates cells through InstantiateItemForDynamicScroll and fills them with setItemData;
          // later openings find children and only refresh them.
          var _FriendList = MonoSingleton<PlayerData>.instance.GetPlatformFriendList();
          // The total count is updated before either branch so that a changed friend count is also
          // applied on refresh.
          scrollView.ChangeTotalCount(_FriendList.Count);
          if (sp_obj_Holder.transform.childCount <= 0)
          {
               scrollView.Init(_FriendList.Count, InstantiateItemForDynamicScroll, setItemData);
          }
          else
          {
               scrollView.RefreshScroll();
          }
     }

     /// <summary>
     /// 일반 스크롤 초기화
     /// </summary>
     private void NomalScrollInit()
     {
          var _FriendList = MonoSingleton<PlayerData>.instance.GetPlatformFriendList();
          // Grows the pool lazily and rebinds each item to the friend at the same index.
          for (int i = 0; i < _FriendList.Count; i++)
          {
               if (m_BoastList.GetList().Count <= i)
               {
                    m_BoastList.Add(sp_obj_Holder, "ListItemCharacterBoast");
               }

               m_BoastList.GetList()[i].SettingUI(_FriendList[i]);
               m_BoastList.GetList()[i].gameObject.SetActive(true);
          }

          // Pooled items beyond the friend count are hidden, not destroyed. Example: with 5 pooled
          // and 3 friends, items 3 and 4 become inactive; with 7 friends, two items are added
          // first.
          for (int i = _FriendList.Count; i < m_BoastList.GetList().Count; i++)
          {
               m_BoastList.GetList()[i].gameObject.SetActive(false);
          }
     }

     /// <summary>
     /// 친구 추가 시 생성.
     /// </summary>
     private void AddAndRemoveFriends(bool IsAdd, PlayerData.UserFriend friends)
     {
          // Stays true unless the config cap is already exceeded; it decides whether items may
          // still be selected.
          bool _IsEnoughCount = true;
          if (IsAdd)
          {
               // Checked first: with 3 remaining game messages and 3 selected, a fourth add shows
               // message 50063 and returns before the item states or the send button are touched.
               if (SelectUserFriends.Count >= PlatformHelper.kakao_remaining_gamemsg_count)
               {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50063)), (obj) => { });
                    return;
               }

               // The comparison is strict: with MaxBoostCharacterNumber at 5, adds succeed while 0
               // to 5 are selected, so the list can reach 6; only the next add is refused and
               // marks every item as full.
               if (SelectUserFriends.Count > MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxBoostCharacterNumber"))
               {
                    _IsEnoughCount = false;
               }
               else
               {
                    // Duplicates are detected by PlatformId alone; a repeat add leaves the
                    // selection as it is and instead hides the selected mark on the item whose
                    // PlatformId and UserId both match.
                    if (SelectUserFriends.Find(item => item.PlatformId == friends.PlatformId) == null)
                    {
                         SelectUserFriends.Add(friends);
                    }
                    else
                    {
                         if (GameDefine.DynamicScrollOn)
                         {
                              var _BoastItem = sp_obj_Holder.transform.GetComponentsInChildren<ListItemCharacterBoast>();
                              foreach (ListItemCharacterBoast item in _BoastItem)
                              {
                                   if (item.GetFriendInfo().PlatformId == friends.PlatformId && item.GetFriendInfo().UserId == friends.UserId)
                                   {
                                        item.sp_btn_Selected.gameObject.SetActive(false);
                                        break;
                                   }
                              }
                         }
                         else
                         {
                              for (int i = 0; i < m_BoastList.GetList().Count; i++)
                              {
                                   if (m_BoastList.GetList()[i].GetFriendInfo().PlatformId == friends.PlatformId && m_BoastList.GetList()[i].GetFriendInfo().UserId == friends.UserId)
                                   {
                                        m_BoastList.GetList()[i].sp_btn_Selected.gameObject.SetActive(false);
                                        break;
                                   }
                              }
                         }
                    }
               }
          }
          else
          {
               // Removal uses List.Remove, so it matches by the type's equality rather than by the
               // PlatformId test used when adding; a removal always clears the full state.
               SelectUserFriends.Remove(friends);
               _IsEnoughCount = true;
          }

          // Every item learns the full state; this method only switches buttons off, and ClearUI
          // switches them back on with SetButtonAble(true).
          if (GameDefine.DynamicScrollOn)
          {
               var _BoastItem = sp_obj_Holder.transform.GetComponentsInChildren<ListItemCharacterBoast>();
               foreach (ListItemCharacterBoast item in _BoastItem)
               {
                    item.SelectNotFull = _IsEnoughCount;
                    if (!_IsEnoughCount)
                    {
                         item.SetButtonAble(_IsEnoughCount);
                    }
               }
          }
          else
          {
               for (int i = 0; i < m_BoastList.GetList().Count; i++)
               {
                    m_BoastList.GetList()[i].SelectNotFull = _IsEnoughCount;
                    if (!_IsEnoughCount)
                    {
                         m_BoastList.GetList()[i].SetButtonAble(_IsEnoughCount);
                    }
               }
          }

          // Send is enabled exactly while at least one friend is selected; this runs on every path
          // except the early return for the message limit.
          if (SelectUserFriends.Count <= 0)
          {
               sp_btn_SendBtn.interactable = false;
          }
          else
          {
               sp_btn_SendBtn.interactable = true;
          }
     }

     /// <summary>
     /// UI 초기화
     /// </summary>
     private void ClearUI()
     {
          // Resets the popup to no selection: send disabled, and every reachable item unmarked and
          // selectable.
          sp_btn_SendBtn.interactable = false;
          if (GameDefine.DynamicScrollOn)
          {
               var _BoastItem = sp_obj_Holder.transform.GetComponentsInChildren<ListItemCharacterBoast>();
               foreach (ListItemCharacterBoast item in _BoastItem)
               {
                    item.sp_btn_Selected.gameObject.SetActive(false);
                    item.SetButtonAble(true);
               }
          }
          else
          {
               for (int i = 0; i < m_BoastList.GetList().Count; i++)
               {
                    m_BoastList.GetList()[i].sp_btn_Selected.gameObject.SetActive(false);
                    m_BoastList.GetList()[i].SetButtonAble(true);
               }
          }
          SelectUserFriends.Clear();
     }

     /// <summary>
     /// 스크롤 Add
     /// </summary>
     /// <returns>The item for dynamic scroll.</returns>
     private RectTransform InstantiateItemForDynamicScroll()
     {
          RectTransform infoNewListItem = null;
          // Loads the ListItemCharacterBoast prefab by name, instantiates it at the origin,
          // parents it under the holder and resets its local scale to one after parenting.
          var _Assetbundle = BuildUI.Instance.LoadPrefabFromListOrAB("ListItemCharacterBoast", "ListItemCharacterBoast");
          var local_List = (GameObject)GameObject.Instantiate(_Assetbundle, new Vector3(0, 0, 0), Quaternion.identity);
          Radical.SetParent(local_List.transform, sp_obj_Holder);
          local_List.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
          // The as cast yields null if the instantiated root is not a RectTransform.
          infoNewListItem = local_List.transform as RectTransform;
          return infoNewListItem;
     }

     /// <summary>
     /// 데이터 대입
     /// </summary>
     /// <param name="_obj">_obj.</param>
     /// <param name="_index">_index.</param>
     private void setItemData(GameObject _obj, int _index)
     {
          // Indices past the current friend list are skipped, leaving that cell with whatever it
          // last showed.
          if (MonoSingleton<PlayerData>.instance.GetPlatformFriendList().Count > _index)
          {
               var _ItemInfo = _obj.transform.GetComponent<ListItemCharacterBoast>();
               _ItemInfo.SettingUI(MonoSingleton<PlayerData>.instance.GetPlatformFriendList()[_index]);
          }
     }
}
