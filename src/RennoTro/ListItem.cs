/*
 * Binds a list item's child objects to its "sp_" properties by reflection, then runs setVariable
 * and init once in Start and raises isCompleteInit. Every OnEnable starts a coroutine that waits
 * until that flag is set before calling OnListItemActivated. Subclasses therefore see bound
 * properties in their activation hook. Hash turns alternating key and value arguments into a
 * Hashtable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace RennoTro
{
    public class ListItem : ElementMgr
    {
        /// <summary>
        /// Set only at the end of Start and never cleared, so it gates every activation callback
        /// after the first binding.
        /// </summary>
        private bool isCompleteInit;

        #region Lifecycle
        void Start()
        {
            setProperty();
            setVariable();
            init();
            isCompleteInit = true;
        }
        #endregion

        #region Lifecycle_Setting
        protected virtual void setProperty()
        {
            Type thisType = this.GetType();
            // Passing true also collects inactive children, and the item's own transform is in the
            // array too.
            Transform[] childerns = this.transform.GetComponentsInChildren<Transform>(true);


            // 추가적인 element 삽입할 시에 여기에 추가합니다.
            foreach (var info in thisType.GetProperties())
            {
                // The type tag is read from characters 3 to 5, so names follow sp_ plus a
                // three-letter tag: sp_imgIcon gives "img".
                if (info.Name.Contains("sp_"))
                {
                    Type propertyType = info.GetType();
                    PropertyInfo property_tmp = thisType.GetProperty(info.Name);
                    string findStr = info.Name.Substring(3, 3);

                    try
                    {
                        // The child's GameObject name must equal the full property name, and the
                        // first match in hierarchy order wins.
                        Transform childTemp = childerns.FirstOrDefault(_child => _child.name == info.Name);
                        if (childTemp)
                        {
                            // A tag outside these cases leaves the property untouched. A matched
                            // child lacking the component sets it to null, because GetComponent
                            // returns null there.
                            switch (findStr)
                            {
                                case "obj":
                                    property_tmp.SetValue(this, childTemp.gameObject, null);
                                    break;
                                case "img":
                                    property_tmp.SetValue(this, childTemp.GetComponent<Image>(), null);
                                    break;
                                case "btn":
                                    property_tmp.SetValue(this, childTemp.GetComponent<Button>(), null);
                                    break;
                                case "txt":
                                    property_tmp.SetValue(this, childTemp.GetComponent<Text>(), null);
                                    break;
                                case "sld":
                                    property_tmp.SetValue(this, childTemp.GetComponent<Slider>(), null);
                                    break;
                                case "tgl":
                                    property_tmp.SetValue(this, childTemp.GetComponent<Toggle>(), null);
                                    break;
                            }
                        }
                        else
                        {
                            CLog.LogError(string.Format("setProperty / {0} is null", info.Name));
                        }
                    }
                    catch (UnityException e)
                    {
                        CLog.LogError(string.Format("setProperty / info.Name = {0} / e = {1}", info.Name, e.Message));
                    }
                }
            }
        }

        /// <summary>
        /// 컴포넌트 변수값 초기화 함수입니다.
        /// </summary>
        protected virtual void setVariable()
        {
        }

        public virtual void init()
        {
        }
        #endregion

        #region Lifecycle_Everysec
        public virtual void OnListItemActivated()
        {
            // do nothing
        }


        /// <summary>
        /// On the first enable this runs before Start, so the coroutine waits for binding. On later
        /// enables the flag is already true and the callback fires after one frame.
        /// </summary>
        void OnEnable()
        {
            StartCoroutine(CallOnListItemActivated());
        }

        public IEnumerator CallOnListItemActivated()
        {
            // A do-while always yields at least once, so OnListItemActivated never runs in the
            // same frame as OnEnable.
            do
            {
                yield return null;
            }
            while (!isCompleteInit);

            OnListItemActivated();
        }
        #endregion


        #region Hash
        public Hashtable Hash(params object[] args)
        {
            // Pairs are (key, value): Hash("Id", 5, "Type", "A") yields two entries, no arguments
            // yield an empty table, and an odd count returns null. A repeated key makes
            // Hashtable.Add throw.
            Hashtable hashTemp = new Hashtable(args.Length / 2);
            if (args.Length % 2 != 0)
            {
                CLog.LogError("Stage Error: Hash requires an even number of arguments!");
                return null;
            }
            else
            {
                for (int i = 0; i < args.Length - 1; i += 2)
                {
                    hashTemp.Add(args[i], args[i + 1]);
                }

                return hashTemp;
            }
        }
        #endregion
    }
}
