/*
 * Drives two UI components frame by frame. The first is the mystery-box icon, built as
 * StageInGame.CreateItem builds it. The second is LoopScrollTester's list of 30 cells, inside a
 * page assembled by hand. Each test waits one EngineLoop.Frame after set-up before its first
 * assert.
 */
using System.Linq;
using RennoTro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("engine")]
    public class LibraryTests
    {
        [Fact]
        public void TheMysteryBoxIconFliesToItsTargetThenCallsBackAndHides()
        {
            InProcess.Fresh();
            InProcess.Offline();
            InProcess.LoadTables();
            InProcess.LoadUI();
            // as StageInGame.CreateItem makes it
            GameObject holder = new GameObject("sp_obj_MysteryBoxAniHolder");
            GameObject item = Object.Instantiate(BuildUI.Instance.LoadPrefabFromListOrAB("ListItemInGameMysteryBoxAni", "ListItemInGameMysteryBoxAni", false));
            Radical.SetParent(item.transform, holder);
            EngineLoop.Frame();
            ListItemInGameMysteryBoxAni box = item.GetComponent<ListItemInGameMysteryBoxAni>();
            Assert.False(box.IsActive());

            int called = 0;
            Vector3 dest = new Vector3(100, 200, 0);
            // The icon starts at (18, -340, 0) whatever start is passed. After 0.3 s it has moved
            // but the callback has not fired. After 0.6 s the callback has fired once, the icon is
            // hidden, and it sits within 0.01 of dest.
            box.PlayAnimation(1, Vector3.zero, dest, () => called++);
            Assert.True(box.IsActive());
            Assert.Equal(new Vector3(18, -340, 0), item.transform.localPosition);
            EngineLoop.Run(0.3f);
            Assert.Equal(0, called);
            Assert.NotEqual(new Vector3(18, -340, 0), item.transform.localPosition);
            EngineLoop.Run(0.3f);
            Assert.Equal(1, called);
            Assert.False(box.IsActive());
            Assert.True(Vector3.Distance(dest, item.transform.localPosition) < 0.01f);
        }

        [Fact]
        public void ACellTakenOutOfLoopScrollTestersListLeavesTheRestRenumbered()
        {
            InProcess.Fresh();
            GameObject template = new GameObject("Item", typeof(RectTransform));
            template.SetActive(false);
            DynamicScrollItemTester cell = template.AddComponent<DynamicScrollItemTester>();
            cell._txt = new GameObject("Text").AddComponent<Text>();
            cell._txt.transform.SetParent(template.transform);
            GameObject holder = new GameObject("Holder");
            GameObject page = new GameObject("sp_obj_ItemMail");
            // Page and template stay inactive while the tester's fields are assigned. The page is
            // switched on only once _item, the scroll rect and the holder are all set.
            page.SetActive(false);
            LoopScrollTester tester = page.AddComponent<LoopScrollTester>();
            tester._item = template;
            tester._itemVerticalScroll = page.AddComponent<LoopVerticalScrollRect>();
            tester._sp_obj_ItemMailHolder = holder;
            page.SetActive(true);
            EngineLoop.Frame();

            string[] Texts() => holder.transform.Cast<Transform>().Select(t => t.GetComponent<DynamicScrollItemTester>()._txt.text).ToArray();
            Assert.Equal(Enumerable.Range(0, 30).Select(i => i.ToString()), Texts());

            // Removing cell "5" must leave 29 cells numbered 0 to 28 with no gap. The scroll
            // rect's totalCount must drop to 29 as well.
            holder.transform.Find("5").GetComponent<DynamicScrollItemTester>().OnClicked();
            EngineLoop.Frame();
            Assert.Equal(Enumerable.Range(0, 29).Select(i => i.ToString()), Texts());
            Assert.Equal(29, tester._itemVerticalScroll.totalCount);
        }
    }
}
