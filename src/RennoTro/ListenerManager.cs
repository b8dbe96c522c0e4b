using System;
using System.Collections.Generic;
using UnityEngine;

namespace RennoTro
{
    /// <summary>
    /// 미들 프레임ワーク用小イベントリスナーレイヤー
    /// 通知イベントの送信構造を実装するだけです
    /// </summary>
    public class ListenerManager : MonoSingleton<ListenerManager>
    {
        // SListenerInfo - ListenerManager 専用リスナ情報
        private struct SListenerInfo
        {
            public IListener listener;       // 登録されているリスナー
            public int layer;				 // イベント送信手順
        }

        /// <summary>
        /// Kept sorted by ascending layer after every add, so lower layer values receive events
        /// first.
        /// </summary>
        List<SListenerInfo> m_ListenerTable = new List<SListenerInfo>();   // 登録されているリスナー(ソート機能追加)

        /// <summary>
        /// 登録されているリスナーを検索
        /// </summary>
        /// <param name="listenerList"></param>
        /// <param name="listener"></param>
        /// <returns>リスト内の位置, 見つからない場合 -1, リストが null の場合 -1000</returns>
        int CheckListener(List<SListenerInfo> listenerList, IListener listener)
        {
            // The only caller always passes the table, so -1000 never reaches AddListener in
            // practice. If it did, it would block registration there, since any result other than
            // -1 counts as already registered.
            if (listenerList == null)
                return -1000;

            for (int nLoop = 0; nLoop < listenerList.Count; ++nLoop)
            {
                // Matches by reference equality on the listener, so the same object can be
                // registered only once, whatever its layer.
                if (listenerList[nLoop].listener == listener)
                {
                    return nLoop;
                }
            }

            return -1;
        }

        /// <summary>
        /// リスナー登録
        /// </summary>
        /// <param name="listener"> リスナー </param>
        /// <param name="layer"> イベントを受信する優先順位 </param>
        /// <returns>正常に登録された場合 true, リスナー重複登録またはエラーの場合 false</returns>
        public bool AddListener(IListener listener, int layer)
        {
            if (listener == null)
                return false;

            int nIndex = CheckListener(m_ListenerTable, listener);

            // A duplicate registration returns false and keeps the original layer; the new layer
            // is not applied.
            if (nIndex != -1)
            {
                return false;
            }


            SListenerInfo newListenerInfo = new SListenerInfo();
            newListenerInfo.layer = layer;
            newListenerInfo.listener = listener;

            m_ListenerTable.Add(newListenerInfo);
            // List.Sort is not stable, so listeners that share a layer have no guaranteed order
            // among themselves.
            m_ListenerTable.Sort(LayerSort);

            return true;
        }

        /// <summary>
        /// リスナー登録
        /// </summary>
        /// <param name="listener"> リスナー </param>
        /// <returns>正常に登録された場合 true, リスナー重複登録またはエラーの場合 false</returns>
        public bool AddListener(IListener listener)
        {
            if (listener == null)
                return false;

            int nIndex = CheckListener(m_ListenerTable, listener);

            if (nIndex != -1)
            {
                return false;
            }

            SListenerInfo newListenerInfo = new SListenerInfo();
            // Listeners added without a layer sit at 5. Listeners with layer 4 or below receive
            // events before them, and 6 or above after them.
            newListenerInfo.layer = 5;		// default
            newListenerInfo.listener = listener;

            m_ListenerTable.Add(newListenerInfo);
            m_ListenerTable.Sort(LayerSort);

            return true;
        }

        /// <summary>
        /// リスナー解除
        /// </summary>
        /// <param name="listener"></param>
        /// <returns>解除した場合 false, 登録されていない場合 true</returns>
        public bool DetachListener(IListener listener)
        {
            // A null or unregistered listener finds nothing and returns true. Per the summary,
            // true means nothing was removed.
            int nIndex = CheckListener(m_ListenerTable, listener);

            if (nIndex != -1)
            {
                m_ListenerTable.RemoveAt(nIndex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 全体リスナー解除
        /// </summary>
        public void DetachListener()
        {
            m_ListenerTable.Clear();
        }

        /// <summary>
        /// イベント受信ソート関数
        /// </summary>
        /// <param name="info1"></param>
        /// <param name="info2"></param>
        /// <returns></returns>
        private int LayerSort(SListenerInfo info1, SListenerInfo info2)
        {
            if (info1.layer < info2.layer)
                return -1;

            if (info1.layer > info2.layer)
                return 1;

            return 0;
        }

        private bool TriggerEvent(string eventName, object data)
        {
            // The loop walks a copy of the table taken before delivery, so handlers that add or
            // remove listeners do not change which entries this event reaches; a listener detached
            // by an earlier handler is skipped.
            List<SListenerInfo> listeners = new List<SListenerInfo>(m_ListenerTable);
            for (int nLoop = 0; nLoop < listeners.Count; ++nLoop)
            {
                if (CheckListener(m_ListenerTable, listeners[nLoop].listener) == -1)
                    continue;

                // The handler's result does not stop delivery; every registered listener is called
                // and this method always returns true.
                if (listeners[nLoop].listener.HandleEvent(eventName, data) == true)
                    continue;
            }

            return true;
        }

        /// <summary>
        /// 以下の機能でイベントを宣言する。
        /// </summary>
        /// <param name="eventName"> イベント名 </param>
        /// <param name="data"> イベントに伴うデータ(パラメータ) </param>
        public void SendDirectEvent(string eventName, object data)
        {
            TriggerEvent(eventName, data);
        }

        /// <summary>
        /// 以下の機能でイベントを宣言する。
        /// </summary>
        /// <param name="eventName"> イベント名 </param>
        public void SendDirectEvent(string eventName)
        {
            TriggerEvent(eventName, null);
        }
        /// <summary>
        /// Delay後以下の機能でイベントを宣言する。
        /// </summary>
        /// <param name="eventName"> イベント名 </param>
        /// <param name="data"> イベントに伴うデータ(パラメータ) </param>
        /// <param name="fDelayTime"> Delay時間 </param>
	    public void SendDelayEvent (string eventName, object data, float fDelayTime)
	    {
            // The coroutine runs on this component, so Unity stops it if the singleton's
            // GameObject is deactivated or destroyed before the delay ends.
            StartCoroutine (SendDelayEventCorutin (eventName, data, fDelayTime));
	    }

        /// <summary>
        /// 以下の機能でコールレイヤーに遅延イベントを送信します。
        /// </summary>
        /// <param name="eventName"> イベント名 </param>
        /// <param name="data"> イベントに伴うデータ(パラメータ) </param>
        /// <param name="fDelayTime"> イベントを遅らせる時間 </param>
	    protected System.Collections.IEnumerator SendDelayEventCorutin (string eventName, object data, float fDelayTime)
	    {
            // WaitForSeconds uses scaled time, so a timeScale of 0 holds the event indefinitely.
            yield return new WaitForSeconds (fDelayTime);
            TriggerEvent (eventName, data);
	    }

        /// <summary>
        /// Singletonの初期化
        /// </summary>
        public override void Init()
        {
            CLog.Log("ListenerManager Init()");
        }

        /// <summary>
        /// Singletonの終了処理
        /// </summary>
        public override void Quit()
        {
            // Quit runs from OnApplicationQuit, after which the instance getter returns null.
            m_ListenerTable.Clear();

            CLog.Log("ListenerManager Quit()");
            GAHelper.GALogEvent(GAHelper.GAEventCategory.Connect, "Out", string.Empty, 0);
        }
    }
}
