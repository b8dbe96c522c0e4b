/*
 * Registers each builder with UIBuilderMgr in Awake under its runtime type name, then in Start
 * runs firstInit through Init and stores the flag Init returns.
 */
using UnityEngine;

namespace RennoTro
{
    public class UIBuilder : MonoBehaviour
    {
        protected bool _firstInit = true;

        void Awake()
        {
            // Keyed by runtime type name. Only the first live instance of each type is kept.
            UIBuilderMgr.AddUIBuilder(this.GetType().ToString(), this);
        }

        void Start()
        {
            _firstInit = Init(_firstInit);
        }

        /// <summary>
        /// The parameter shadows the field. True runs firstInit and false runs againInit, and
        /// either way the result is false, so storing it makes the next call take the againInit
        /// path.
        /// </summary>
        public bool Init(bool _firstInit)
        {
            if (_firstInit)
            {
                firstInit();
                _firstInit = false;
            }
            else
            {
                againInit();
            }

            return _firstInit;
        }

        public virtual void firstInit()
        {
        }

        public virtual void againInit()
        {
        }
    }
}
