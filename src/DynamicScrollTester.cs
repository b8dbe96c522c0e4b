/*
 * Fills a DynamicVerticalScroll with 30 numbered test items. Start empties the scroll and its
 * holder, places one item by hand, and gives the scroll a factory and a data binder through Init.
 * The factory parents each new prefab copy under the same holder, and the binder writes the item's
 * index into its label.
 */
using TangentFramework;
using UnityEngine;
using UnityEngine.UI;

public class DynamicScrollTester : MonoBehaviour
{
    /// <summary>
    /// DynamicScroll 테스트
    /// </summary>
    public GameObject _item;

    public DynamicVerticalScroll _itemVerticalScroll;

    public GameObject _sp_obj_ItemMailHolder;

    private int _count;

    private void Start()
    {
        // 초기화 
        _itemVerticalScroll.AllClear();
        Radical.DestroyChildren(_sp_obj_ItemMailHolder.transform);

        // Reset so that firstAddToDynamicScroll does not return early, since it skips all work
        // while IsInit is true.
        _itemVerticalScroll.IsInit = false;

        // 아이템 리스트를 홀더에 넣음 
        _itemVerticalScroll.MaxItemNumber = 30;
        firstAddToDynamicScroll(_sp_obj_ItemMailHolder, _itemVerticalScroll);
    }

    private void firstAddToDynamicScroll(GameObject holder, DynamicVerticalScroll scroll)
    {
        if (scroll.IsInit)
        {
            return;
        }

        //first instantiate and then set content.
        GameObject obj_item = Instantiate(_item, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        Radical.SetParent(obj_item.transform, holder);
        obj_item.transform.localScale = new Vector3(1, 1, 1);

        scroll.Init(InstantiateItemForDynamicScroll, setItemData);

        // The hand-made first item is bound to index 0 only after Init has received both
        // callbacks.
        setItemData(obj_item, 0);
    }

    private RectTransform InstantiateItemForDynamicScroll()
    {
        RectTransform rt = null;

        GameObject obj_item = Instantiate(_item, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        Radical.SetParent(obj_item.transform, _sp_obj_ItemMailHolder);
        obj_item.transform.localScale = new Vector3(1, 1, 1);

        rt = obj_item.transform as RectTransform;
        return rt;
    }

    private void setItemData(GameObject obj, int index)
    {
        // Expects the prefab to carry a DynamicScrollItemTester component whose _txt is set.
        DynamicScrollItemTester item = obj.transform.GetComponent<DynamicScrollItemTester>();
        item._txt.text = index.ToString();        
    }
}
