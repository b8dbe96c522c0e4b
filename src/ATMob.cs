/*
 * Enemy character that plays its death animation on destruction, adds its score and, if hostile to
 * the main runner, reports the kill to the task manager. Outside a tutorial it also spawns drops,
 * whose count grows by the value the task manager returns. At setup it builds its attack AI from
 * its parameters, copying attack, range, cool time and duration into it, and adds a shadow when
 * enabled.
 */
using System;
using UnityEngine;

public class ATMob : ATCharacter
{
    /// <summary>
    /// Must be set before SetupActionsOnce runs; the shadow is added only when this is true and the
    /// radius is positive.
    /// </summary>
    public bool m_shadow = true;

    protected override void OnDestroyedByAction(Tangent.Game.Action cause)
    {
        this.PlayAnimation("Die");
        Vector3 force = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(1f, 3f), UnityEngine.Random.Range(8f, 20f)) * 5f;
        if (cause != null)
        {
            ATInGameObject attacker = (ATInGameObject) cause.GetOwner();
            if (attacker != null)
            {
                force = Vector3.Normalize(this.GetPosition() - attacker.GetPosition());
                force.y = UnityEngine.Random.Range(1f, 2f);
                force *= UnityEngine.Random.Range(30f, 40f);
            }
        }
        long num = 0L;
        InGameManager.Instance.AddScore(this.GetScore() + num);
        // Only mobs hostile to the main runner report tasks or drop items.
        if (Tangent.Game.BattleManager.Instance.IsHostile(this, ((ATBattleManager) Tangent.Game.BattleManager.Instance).GetMain()))
        {
            TomInGameManager _inGameManager = (TomInGameManager) InGameManager.Instance;
            // The value returned here is added to the table's drop count in DropItems.
            int num2 = _inGameManager.NotifyTaskManager_OnDestoryMonsterAndGetValue(this.GetID());
            // Inside a tutorial no items drop and a "KillMonster" event is sent instead.
            if (RennoTro.MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null)
            {
                this.DropItems(num2);
            }
            else
            {
                RennoTro.MonoSingleton<RennoTro.ListenerManager>.instance.SendDirectEvent("KillMonster");
            }
            // Only positive ids get this second task notification.
            if (this.GetID() > 0)
            {
                _inGameManager.NotifyTaskManager_OnDestoryMonster(this.GetID());
            }
        }
        this.Delete(1f);
    }

    private void DropItems(int addCount)
    {
        InGameDropItemInfo dropItem = RennoTro.MonoSingleton<InGameDropItemTableMgr>.instance.GetDropItem(this.GetID(), 1);
        if (dropItem != null)
        {
            // The loop spawns DropItemNumber plus addCount items, for example 3 + 2 = 5. Each
            // lands at y 0, within 0.2 of the mob in x and within 2 in z.
            for (int i = 0; i < (dropItem.DropItemNumber + addCount); i++)
            {
                Vector3 p = new Vector3(UnityEngine.Random.Range(this.GetPosition().x - 0.2f, this.GetPosition().x + 0.2f), 0f, UnityEngine.Random.Range(this.GetPosition().z - 2f, this.GetPosition().z + 2f));
                Tangent.Game.InGameObject obj = ((TomInGameManager) InGameManager.Instance).AddItem(p, dropItem.DropItemId);
                // Drops with this one id are spawned at half scale.
                if (dropItem.DropItemId == 0x30d41)
                {
                    obj.SetScale(Vector3.one * 0.5f);
                }
            }
        }
    }

    protected virtual Tangent.Game.IGOAction GetAttackAIInstance()
    {
        return this.GetParameter().CreateAI();
    }

    /// <summary>
    /// Stats are read once here, so the AI keeps the values of this moment, including any random
    /// critical doubling from GetAttack.
    /// </summary>
    private void SetupAttackAction()
    {
        Tangent.Game.IGOAction action = this.GetAttackAIInstance();
        action.SetMainValue((float) this.GetAttack());
        action.SetRange(this.GetRange());
        action.SetCoolTime(this.GetCoolTime());
        action.SetExecutionTime(this.GetDuration());
        ATAttackAI ai = action as ATAttackAI;
        if (ai != null)
        {
            ai.SetMovePattern(this.GetParameter().GetEnemyMoveType());
            // Rush is on exactly when the AI instance is a RushAI.
            ai.SetRush((ai as RushAI) != null);
        }
        this.AddToActionPool(action);
    }

    protected override void SetupActionsOnce()
    {
        base.SetupActionsOnce();
        this.SetupAttackAction();
        if (this.m_shadow && (this.GetRadius() > 0f))
        {
            this.AddToActionPool<ShadowCaster>(new ShadowCaster(this.GetRadius()));
        }
    }

    protected override void OnGetHit(Tangent.Game.Action cause)
    {
        if (!this.IsDead())
        {
            this.PlayAnimation("GetHit");
        }
    }

    protected override void OnInitialization()
    {
    }

    public override void OnMoveCompletion(bool canceled)
    {
        if (!this.IsDead())
        {
            this.PlayAnimation("Idle");
        }
    }

    public void ActiveEffect(Transform parent, string effectName, float destroyTime)
    {
        GameObject obj = Tangent.Game.Pool.Instantiate(effectName);
        // A destroyTime of 0 gives the effect no timed despawn here.
        if (destroyTime != 0f)
        {
            Tangent.Game.Pool.Despawn(obj, destroyTime);
        }
        // Parenting first and then zeroing the local rotation and position places the effect at
        // the parent's origin, aligned with it.
        obj.transform.parent = parent;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localPosition = Vector3.zero;
    }
}
