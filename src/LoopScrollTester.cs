/*
 * Sets up a LoopVerticalScrollRect with 30 numbered cells. Start clears old cells, sets the total,
 * and passes a factory that parents prefab copies under the holder and a binder that labels each
 * cell. It then moves the scroll toward index 15.
 */
using TangentFramework;
using UnityEngine;
using UnityEngine.UI;

public class LoopScrollTester : MonoBehaviour
{
    /// <summary>
    /// LoopScroll 테스트
    /// </summary>
    public GameObject _item;

    public LoopVerticalScrollRect _itemVerticalScroll;

    public GameObject _sp_obj_ItemMailHolder;

    private int _count;

    private void Start()
    {
        // 초기화 
        _itemVerticalScroll.ClearCells();

        _itemVerticalScroll.ChangeTotalCount(30);
        _itemVerticalScroll.Init(30, InstantiateItemForDynamicScroll, setItemData);
        _itemVerticalScroll.MoveScrollToSpecialIndex(15, 3000);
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
        DynamicScrollItemTester item = obj.transform.GetComponent<DynamicScrollItemTester>();
        // The GameObject name also takes the index, so each cell's hierarchy name shows the index
        // it was last bound to.
        obj.name = index.ToString();
        item._txt.text = index.ToString();
    }
}
