/*
 * Drives a chasing boss that trails the main runner and fires timed projectile volleys; it also
 * provides self-destruct checks for spawned objects, a lane-based shooter for player characters,
 * and small timer, shrink and arrival-triggered actions. In IceKingAI, OnInit finds the main
 * target, resets state, gathers the boss's hand transforms and sets the cooldown. Each OnUpdate
 * moves the boss inside a z band relative to the runner. When the cooldown allows, OnAttackable
 * starts one volley coroutine on the owner. The coroutines share bulletgroupid, and each clears
 * bAttacking after a one-second wait; patternchange, set once half the chase time has passed,
 * widens the pool used by SecondAttack.
 */
using UnityEngine;
using System;
using TangentFramework;
using MyAI = ATElectricWave.MyAI;
using Tangent.Game;
using System.Xml.Serialization;
using RennoTro;
using System.Collections;
using System.Collections.Generic;

internal class IceKingAI : ATAttackAI
{
    /// <summary>
    /// Lower bound for the cooldown; OnInit and OnExecution clamp the computed cooltime up to this
    /// value.
    /// </summary>
    private float minCooltime = 0.5f;
    /// <summary>
    /// Distance in z subtracted from the boss position before SecondAttack and ThirdAttack spawn
    /// their ice.
    /// </summary>
    private float creategap = 10;
    /// <summary>
    /// Candidate variation values. VERT_STATIC may draw any of the three entries; VERT_SHIFT in
    /// ThirdAttack draws only index 0 or 1.
    /// </summary>
    private float[] thirdVariation = { 0f, 1, 0.5f };

    /// <summary>
    /// Scratch list that SecondAttack clears and refills on each volley, holding one or two
    /// patterns to spawn.
    /// </summary>
    private List<Pattern> patternlist = new List<Pattern>();


    /// <summary>
    /// Seconds accumulated in OnUpdate since OnInit, compared against half the chase time.
    /// </summary>
    private float icekingtime;

    /// <summary>
    /// Offset added to the owner's base cooltime, set through SetAttackCoolTime; it may be
    /// negative, since the result is clamped.
    /// </summary>
    private float cooltimeFactor;

    private int limitDistance = 30;

    /// <summary>
    /// Once true, SecondAttack draws from the wider second-half pattern set; only OnInit resets it.
    /// </summary>
    private bool patternchange = false;


    /// <summary>
    /// Child transforms whose names contain "Hand", used as anchor points for the attack effect.
    /// </summary>
    Transform[] handtrs;

    private ATIceKing m_iceKing;

    private float m_speed;

    /// <summary>
    /// Tag passed to each projectile of a volley. Most volleys increment it once; FiveAttack
    /// increments it per projectile.
    /// </summary>
    private int bulletgroupid;

    /// <summary>
    /// True from the start of an attack until its coroutine finishes the one-second wait; while
    /// true, OnUpdate passes speed 0 to Move.
    /// </summary>
    private bool bAttacking;

    /// <summary>
    /// Makes the first OnAttackable call after InitIceKingState only arm the flag, so one attack
    /// cycle passes without firing.
    /// </summary>
    private bool attackdelay;

    public IceKingAI()
    {
    }


    /// <summary>
    /// One volley layout: a move type plus parallel per-projectile arrays. Each posX entry is
    /// passed to SetMoveType, and each posZ entry offsets the spawn point backwards in z. posZ must
    /// be at least as long as posX, because the spawn loops index both with the posX index.
    /// </summary>
    private struct Pattern
    {
        public MyAI.MoveType type;
        public float[] posX;
        public float[] posZ;

        public float speed;
        public Pattern(MyAI.MoveType t, float[] x, float[] z, float s)
        {
            type = t;
            posX = x;
            posZ = z;
            speed = s;
        }
    }

    /// <summary>
    /// Pool used by ThirdAttack. The ROTATION entries spawn three projectiles at z offsets 0, 1 and
    /// 2. The VERT_SHIFT entry spawns five projectiles at lane fractions from getInstallvalue, all
    /// at z offset 0.
    /// </summary>
    private static Pattern[] patterns = {

        new Pattern(MyAI.MoveType.ROTATION, new float[]{ -20, 0, 20}, new float[]{0,1,2},10),
        new Pattern(MyAI.MoveType.ROTATION, new float[]{ 10, 30, 50 }, new float[]{0,1,2},10),
        new Pattern(MyAI.MoveType.ROTATION, new float[]{40, 60, 80 }, new float[]{0,1,2},10),
        new Pattern(MyAI.MoveType.ROTATION, new float[]{70, 90, 110}, new float[]{0,1,2 },10),
        new Pattern(MyAI.MoveType.ROTATION, new float[]{ 100, 120, 130 }, new float[]{0,1,2},10),
        new Pattern(MyAI.MoveType.ROTATION, new float[]{130, 150, 170}, new float[]{0,1,2},10),

        new Pattern(MyAI.MoveType.VERT_SHIFT, new float[] 
		{ 
			getInstallvalue(-2), 
			getInstallvalue(-4), 
			getInstallvalue(0), 
			getInstallvalue(4), 
			getInstallvalue(2)
		}, 
		new float[5],30),
        
    };


    /// <summary>
    /// Pool used by SecondAttack through GetPhasePatternsSecondAttack and GetStaticPatternsbyType.
    /// Index order matters: the first half takes only indices 0 and 1, and the second half takes
    /// all entries except the last.
    /// </summary>
    private static Pattern[] staticVerPatterns = {

		new Pattern(MyAI.MoveType.VERT_STATIC, new float[] {
			getInstallvalue(-2), 
			getInstallvalue(-4), 
			getInstallvalue(0), 
			getInstallvalue(4), 
			getInstallvalue(2) 
			},
		new float[6],30),

		new Pattern(MyAI.MoveType.HOR_DOUBLESTATIC, new float[] { 1.7f, 2.7f, 3.7f, 4.7f, 5.7f },
		new float[5],30),

		new Pattern(MyAI.MoveType.VERT_DOUBLESTATIC, new float[] { 
			getInstallvalue(-2, -1), 
			getInstallvalue(-4, -1), 
			getInstallvalue(0, -1), 
			getInstallvalue(4, -1), 
			getInstallvalue(2, -1),

			getInstallvalue(-2), 
			getInstallvalue(-4), 
			getInstallvalue(0), 
			getInstallvalue(4), 
			getInstallvalue(2) },
		new float[10],30),

		new Pattern(MyAI.MoveType.VERT_DOUBLESTATIC, new float[] { 
			getInstallvalue(-2, -1), 
			getInstallvalue(-4, -1), 
			getInstallvalue(0, -1), 
			getInstallvalue(4, -1), 
			getInstallvalue(2, -1),

			getInstallvalue(-2, 1), 
			getInstallvalue(-4, 1), 
			getInstallvalue(0, 1), 
			getInstallvalue(4, 1), 
			getInstallvalue(2, 1)
			},
		new float[10],30),

		new Pattern(MyAI.MoveType.VERT_DOUBLESTATIC, new float[] { 
			getInstallvalue(-2), 
			getInstallvalue(-4), 
			getInstallvalue(0), 
			getInstallvalue(4), 
			getInstallvalue(2),

			getInstallvalue(-2, 1), 
			getInstallvalue(-4, 1), 
			getInstallvalue(0, 1), 
			getInstallvalue(4, 1), 
			getInstallvalue(2, 1) },
		new float[10],30),

		new Pattern(MyAI.MoveType.VERT_DOUBLESTATIC_CROSS, new float[1],
		new float[]{1},30),

		new Pattern(MyAI.MoveType.HOR_STATIC, new float[1],
		new float[]{1},30)
    };





    /// <summary>
    /// The main target is assigned before the boss state is reset. The owner is then cast to
    /// ATIceKing, so this AI assumes its owner is that type.
    /// </summary>
    protected override void OnInit()
    {
        ATBattleManager bm = Tangent.Game.BattleManager.Instance as ATBattleManager;
        var mainTarget = bm.GetMain();
        SetMainActionTarget(mainTarget);

        InitIceKingState();

        icekingtime = 0;
        patternchange = false;

        m_iceKing = (ATIceKing)GetOwner();



        // The search includes the owner's own transform, and it matches on name substring, so any
        // child whose name contains "Hand" receives the effect.
        Transform[] tat = GetOwner().gameObject.GetComponentsInChildren<Transform>();
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < tat.Length; i++)
        {
            if (tat[i].name.Contains("Hand"))
            {
                list.Add(tat[i]);

            }
        }

        handtrs = list.ToArray();
        // Example: a base cooltime of 1.2 with a factor of -1 gives 0.2, which is clamped to 0.5.
        float cooltime = Mathf.Max(minCooltime, m_iceKing.GetCoolTime() + cooltimeFactor);
        SetCoolTime(cooltime);
    }

    /// <summary>
    /// The cooldown is recomputed on every execution, so a new SetAttackCoolTime value applies from
    /// the next cycle onward.
    /// </summary>
    protected override void OnExecution()
    {
        float cooltime = Mathf.Max(minCooltime, m_iceKing.GetCoolTime() + cooltimeFactor);
        SetCoolTime(cooltime);
        OnBaseExecution();
    }

    public void SetAttackCoolTime(float cooltime)
    {
        cooltimeFactor = cooltime;
    }

    /// <summary>
    /// Always true, so attacks do not depend on finding a target here; the volley coroutines read
    /// the shared target themselves.
    /// </summary>
    protected override bool FindAndCheckAttackTarget()
    {
        return true;
    }

    /// <summary>
    /// Returns widthPerLine divided by devidevalue, plus gap whole lane widths. A divisor of 0
    /// skips the division and returns only the gap term. For example, (-2, -1) gives
    /// widthPerLine/-2 minus one widthPerLine.
    /// </summary>
    static float getInstallvalue(int devidevalue = 0, int gap = 0)
    {
        if (devidevalue == 0) return DynamicPlatform.widthPerLine * gap;
        float value = DynamicPlatform.widthPerLine / devidevalue;
        return value + DynamicPlatform.widthPerLine * gap;
    }

    /// <summary>
    /// Spawns a prefab by name on the owner's team, with the owner's attack and zero defense, and
    /// copies the owner's explosion parameter. Only ATElectricWave results receive the group id and
    /// the extra speed; other types are returned with position and explosion set only.
    /// </summary>
    protected InGameObject LaunchWithIceKing(string name, Vector3 startingPos, Vector3 movingVector, int groupid = -1)
    {
        InGameObject go = Tangent.Game.BattleManager.Instance.New(name, GetOwner().GetTeam(), Tangent.Game.BattleManager.Instance.GetParameter(name, 1));
        go.SetAttackAndDefense(GetOwner().GetAttack(), 0);

        var bossspeed = 0f;

        // The extra speed is a percentage of the projectile's own speed, rounded to two places;
        // for example, speed 20 with a 15% increase gives 3.
        if (m_iceKing.GetIncreaseATKSpeed() > 0)
        {
            bossspeed = TangentFramework.Utils.RoundValue(go.GetSpeed() * (m_iceKing.GetIncreaseATKSpeed() * 0.01f), 2);
        }

        go.SetPosition(startingPos, movingVector, Vector3.up);
        go.GetParameter().SetExplosion(GetOwner().GetParameter().GetExplosion());
        var ele = go as ATElectricWave;
        if (ele != null)
        {
            ele.SetGroupId(groupid);
            ele.SetIncreaseSpeed(bossspeed);
        }
        return go;
    }


    /// <summary>
    /// Fires a single projectile into a random lane (x = -1, 0 or 1 lane widths), 35 units below
    /// the boss in z. It moves at the runner's current speed plus 20, with INSTANT_TARGET movement.
    /// </summary>
    IEnumerator FirstAttack()
    {

        InGameObject me = GetOwner();

        Vector3 dir = Vector3.forward;

        // bigball is fixed at 0, so every conditional below takes its first branch.
        int bigball = 0;

        int targetX = bigball == 0 ? UnityEngine.Random.Range(-1, 2) : 0;

        ItemInfo info = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(bigball == 0 ? 700012 : 700014);
        string prefabName = info.PrefabName;

        TomRunnerController target = GetSharedTarget() as TomRunnerController;
        float speed = target.GetSpeedAt(target.GetPosition().z);

        var targetPos = me.GetPosition();
        targetPos.z -= 35;
        targetPos.x = targetX * DynamicPlatform.widthPerLine;
        targetPos.y = info.InGamePosY;

        var bullet = (LaunchWithIceKing(prefabName, targetPos, dir * (speed + 20), bulletgroupid) as ATElectricWave);
        bullet.Delete(10);
        bullet.SetMoveType(bigball == 0 ? MyAI.MoveType.INSTANT_TARGET : MyAI.MoveType.THUNDERMISSALE);
        bullet.StartShoot();

        bulletgroupid++;

        // bAttacking is cleared only after this wait, which holds the speed-0 movement in OnUpdate
        // for about one second per volley.
        yield return new WaitForSeconds(1);
        bAttacking = false;
    }


    // 얼음으로 긴통로형태로 오는패턴 
    IEnumerator FourthAttack()
    {

        // Integer Range excludes the maximum, so this yields one or two projectiles.
        int count = UnityEngine.Random.Range(1, 3);

        InGameObject me = GetOwner();
        Vector3 dir = Vector3.forward;

        ItemInfo info = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(700016);
        string prefabName = info.PrefabName;

        TomRunnerController target = GetSharedTarget() as TomRunnerController;
        float speed = target.GetSpeedAt(target.GetPosition().z);
        ATElectricWave[] bullets = new ATElectricWave[count];

        // Lanes already used in this volley, so RandValue gives each projectile a distinct lane.
        List<int> list = new List<int>();

        for (int i = 0; i < bullets.Length; i++)
        {
            var targetPos = me.GetPosition();

            bullets[i] = (LaunchWithIceKing(prefabName, targetPos, Vector3.forward, bulletgroupid) as ATElectricWave);
            bullets[i].Delete(10);
            bullets[i].SetMoveType(MyAI.MoveType.THUNDERMISSALE);

            var rand = RandValue(list, -1, 2);
            list.Add(rand);
            targetPos.x = rand * DynamicPlatform.widthPerLine;
            targetPos.y = info.InGamePosY;

            bullets[i].SetTargetPosBeforShoot(targetPos);
            bullets[i].SetOwnerIceKing(m_iceKing);
        }

        bulletgroupid++;

        // The projectiles are created and aimed first, then launched together after one second,
        // with the warhead effect switched on at launch.
        yield return new WaitForSeconds(1);

        for (int i = 0; i < bullets.Length; i++)
        {
            bullets[i].ActiveWarheadEffect(true);
            bullets[i].StartShoot();
        }


        bAttacking = false;

    }

    /// <summary>
    /// Draws an int in [min, max) and redraws recursively while the value is already in
    /// ignorevalue. The check runs only when the list is non-empty and shorter than the range size,
    /// so at least one free value exists. Example: for min -1 and max 2 (three values) with {0}
    /// already used, only -1 or 1 is returned.
    /// </summary>
    private int RandValue(List<int> ignorevalue, int min, int max)
    {
        int returnValue = UnityEngine.Random.Range(min, max);

        int minmax = max - min;
        //저장된 리스트에 해당 값이 있으면 재귀함수 돌림 
        if (ignorevalue.Count > 0 && minmax > ignorevalue.Count)
        {
            int a = ignorevalue.FindIndex((item) => item == returnValue);

            if (a != -1)
            {
                returnValue = RandValue(ignorevalue, min, max);
            }
        }

        return returnValue;
    }

    


    //얼음으로 한줄로 오는 패턴 
    IEnumerator FiveAttack()
    {


        InGameObject me = GetOwner();
        Vector3 dir = Vector3.forward;

        // Two sequential shots, one second apart. Each picks its own lane and reads the runner's
        // speed afresh, so each shot uses the speed at its own launch.
        for (int i = 0; i < 2; i++)
        {
            //각각 새로 타겟

            int targetX = UnityEngine.Random.Range(-1, 2);

            string prefabName = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(700015).PrefabName;

            TomRunnerController target = GetSharedTarget() as TomRunnerController;
            float speed = target.GetSpeedAt(target.GetPosition().z);


            var targetPos = me.GetPosition();
            targetPos.x = targetX * DynamicPlatform.widthPerLine;
            // These projectiles are placed at ground height and travel at the runner's speed plus
            // 10. No move type is set and no shoot call is made here.
            targetPos.y = 0;

            InGameObject bullet =
            (LaunchWithIceKing(prefabName, targetPos, dir * (speed + 10), bulletgroupid));

            bullet.Delete(10);
            bulletgroupid++;
            yield return new WaitForSeconds(1);
        }

        bAttacking = false;
    }



    /// <summary>
    /// Builds ice walls from a static pattern chosen at random from the phase pool. Every
    /// projectile spawns at x 0, one unit up and creategap below the boss in z. Each projectile
    /// then receives its posX entry and a shared variation through SetMoveType.
    /// </summary>
    IEnumerator SecondAttack(Pattern[] patterns)
    {
        patternlist.Clear();
        InGameObject me = GetOwner();


        TomRunnerController target = GetSharedTarget() as TomRunnerController;
        float speed = target.GetSpeedAt(target.GetPosition().z);
        Vector3 targetPos = me.GetPosition();
        targetPos.z -= creategap;

        Vector3 dir = Vector3.forward;


        // Draws uniformly from the array passed in. In the first phase, that array holds indices 0
        // and 1 of staticVerPatterns.
        Pattern p = patterns[UnityEngine.Random.Range(0, patterns.Length)];
        float variation = 0;

        string effectname = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(700013).PrefabName;

        switch (p.type)
        {

            case MyAI.MoveType.VERT_STATIC:
                patternlist.Add(p);
                // Any of the three thirdVariation values can be chosen here: 0, 1 or 0.5.
                variation = thirdVariation[UnityEngine.Random.Range(0, thirdVariation.Length)];
                // 여기에는 3가지의 움직임이 있음 

                break;
            case MyAI.MoveType.VERT_DOUBLESTATIC:
                patternlist.Add(p);
                variation = 0.5f;
                break;
            // The cross case spawns two layers: one random VERT_DOUBLESTATIC entry and one
            // HOR_STATIC entry, both using variation 0.5.
            case MyAI.MoveType.VERT_DOUBLESTATIC_CROSS:

                var doublestatic = GetStaticPatternsbyType(MyAI.MoveType.VERT_DOUBLESTATIC);
                patternlist.Add(doublestatic[UnityEngine.Random.Range(0, doublestatic.Length)]);
                var horstatic = GetStaticPatternsbyType(MyAI.MoveType.HOR_STATIC);
                patternlist.Add(horstatic[UnityEngine.Random.Range(0, horstatic.Length)]);

                variation = 0.5f;
                break;
            case MyAI.MoveType.HOR_STATIC:
                patternlist.Add(p);
                variation = UnityEngine.Random.Range(0f, 1);
                break;
            case MyAI.MoveType.HOR_DOUBLESTATIC:
                patternlist.Add(p);
                variation = 0;
                break;
        }
        // The lane is reset to the centre, so pattern posX values, rather than the boss's x, set
        // the horizontal placement.
        targetPos.x = 0;

        for (int i = 0; i < patternlist.Count; i++)
        {
            for (int j = 0; j < patternlist[i].posX.Length; j++)
            {
                // Projectile speed is the runner's speed plus the pattern speed (30 for every
                // static pattern). The z offset comes from posZ at the same index.
                ATElectricWave bullet = (LaunchWithIceKing(effectname, targetPos + Vector3.up - Vector3.forward * patternlist[i].posZ[j], dir * (speed + patternlist[i].speed), bulletgroupid) as ATElectricWave);

                bullet.Delete(10);

                bullet.StartShoot();
                bullet.SetMoveType(patternlist[i].type, patternlist[i].posX[j], variation);
            }
        }

        bulletgroupid++;

        yield return new WaitForSeconds(1);
        bAttacking = false;

    }

    // 정적인 타입만 추출함. 
    Pattern[] GetStaticPatternsbyType(MyAI.MoveType type)
    {
        // Linear filter over staticVerPatterns that keeps declaration order. It returns an empty
        // array if no entry has the requested type.
        List<Pattern> returnList = new List<Pattern>();

        for (int i = 0; i < staticVerPatterns.Length; i++)
        {


            if (staticVerPatterns[i].type == type)
            {
                returnList.Add(staticVerPatterns[i]);
            }

        }

        return returnList.ToArray();
    }

    /// <summary>
    /// Like SecondAttack, but it draws from the patterns pool and spawns a single pattern, with the
    /// variation chosen by move type.
    /// </summary>
    IEnumerator ThirdAttack()
    {

        InGameObject me = GetOwner();

        TomRunnerController target = GetSharedTarget() as TomRunnerController;
        float speed = target.GetSpeedAt(target.GetPosition().z);
        Vector3 targetPos = me.GetPosition();
        //지정거리에서 얼음소환 
        targetPos.z -= creategap;

        Vector3 dir = Vector3.forward;

        Pattern p = patterns[UnityEngine.Random.Range(0, patterns.Length)];

        float variation = 0;
        string effectName = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(700013).PrefabName;
        switch (p.type)
        {
            case MyAI.MoveType.VERT_SHIFT:
                // Length - 1 makes the draw cover only indices 0 and 1, so the variation is 0 or
                // 1.
                variation = thirdVariation[UnityEngine.Random.Range(0, thirdVariation.Length - 1)];
                break;
            case MyAI.MoveType.HOR_SHIFT:
                // p is a struct copy, but posX still references the same array, so this write
                // changes the shared static pattern.
                p.posX[0] = UnityEngine.Random.Range(1f, 6);
                variation = UnityEngine.Random.Range(0f, 1f);
                break;
            case MyAI.MoveType.VERT_SHIFT_ICEBALL:
                effectName = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(700012).PrefabName;

                variation = UnityEngine.Random.Range(-1, 2) * DynamicPlatform.widthPerLine;
                break;
            case MyAI.MoveType.ROTATION:
                // 회전의 각
                float gap = RennoTro.MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ChaseStartPosition");
                // The variation passed to ROTATION projectiles is the raw configured value, not
                // the degree conversion computed here.
                float degree = gap * Mathf.Rad2Deg;

                variation = gap;

                break;
            default:
                variation = UnityEngine.Random.Range(0f, 1);
                break;
        }
        // As in SecondAttack, the lane is centred before spawning.
        targetPos.x = 0;
        for (int i = 0; i < p.posX.Length; i++)
        {
            ATElectricWave bullet = (LaunchWithIceKing(effectName, targetPos + Vector3.up - Vector3.forward * p.posZ[i], dir * (speed + p.speed), bulletgroupid) as ATElectricWave);

            bullet.Delete(10);
            bullet.StartShoot();
            bullet.SetMoveType(p.type, p.posX[i], variation);
        }
        bulletgroupid++;

        yield return new WaitForSeconds(1);
        bAttacking = false;
    }

    /// <summary>
    /// Divides the configured distance by the runner's current speed; for example, 60 units at
    /// speed 20 gives 3 seconds. The pos argument is not used.
    /// </summary>
    private float GetEstimatedArrivalTimeFromPlayer(Vector3 pos)
    {
        TomInGameManager gm = (TomInGameManager)InGameManager.Instance;
        float distance = RennoTro.MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ChaseStartPosition");
        TomRunnerController tom = gm.GetMainCharacter();
        float time = distance / tom.GetCurrentSpeed();
        return time;
    }


    /// <summary>
    /// Sets bAttacking before starting a coroutine on the owner, so OnUpdate pauses the speed boost
    /// until that coroutine clears it.
    /// </summary>
    protected override void OnAttackable()
    {

        // Skips exactly one call after InitIceKingState.
        if (!attackdelay)
        {
            attackdelay = true;
            return;
        }

        bAttacking = true;
        // Integer Range excludes 4, so rand is 0 to 3.
        int rand = UnityEngine.Random.Range(0, 4);
        m_iceKing.PlayAnimation("Attack");
        ActiveEffect("FX_Bosshand_lightning");
        switch (rand)
        {
                     case 0:
                GetOwner().StartCoroutine(FirstAttack());

                break;
            case 1:

                var phasepatterns = GetPhasePatternsSecondAttack(patternchange);
                GetOwner().StartCoroutine(SecondAttack(phasepatterns));

                break;
            case 2:
                GetOwner().StartCoroutine(ThirdAttack());
                break;

            case 3:
                GetOwner().StartCoroutine(FourthAttack());
                break;
            case 4:
                GetOwner().StartCoroutine(FiveAttack());
                break;

        }
    }

    /// <summary>
    /// Returns a prefix of staticVerPatterns: the first 2 entries in the first half, or every entry
    /// except the last (6 of 7) in the second half. Adding entries changes which ones the second
    /// half includes.
    /// </summary>
    Pattern[] GetPhasePatternsSecondAttack(bool secondhalf)
    {
        List<Pattern> returnpattern = new List<Pattern>();

        // 전반부  후반부
        int limit = 0;

        if (secondhalf)
        {
            limit = staticVerPatterns.Length - 1;
        }
        else
        {
            limit = 2;
        }
        for (int i = 0; i < limit; i++)
        {
            returnpattern.Add(staticVerPatterns[i]);
        }

        return returnpattern.ToArray();
    }


    protected override bool CheckExecutionTrigger()
    {
        return CheckCoolTime();
    }

    protected override void OnNotAttackable()
    {
    }

    /// <summary>
    /// Resets per-fight state. bulletgroupid restarts at 0, and the attack delay is re-armed so the
    /// next first attack cycle is skipped.
    /// </summary>
    public void InitIceKingState()
    {
        limitDistance =
        RennoTro.MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ChaseStartPosition");
        bulletgroupid = 0;

        TomRunnerController tom = (Tangent.Game.BattleManager.Instance as ATBattleManager).GetMain();

        attackdelay = false;
    }

    /// <summary>
    /// Keeps the boss aimed 50 units ahead of its own z at height 5, then snaps its z into a band
    /// behind the runner. It also advances the timer that switches attack phases.
    /// </summary>
    protected override void OnUpdate()
    {
        TomRunnerController tom = (Tangent.Game.BattleManager.Instance as ATBattleManager).GetMain();

        // Once the main runner is dead, the boss stops, and its timer and clamping no longer
        // advance.
        if (tom.IsDead())
        {
            m_iceKing.StopMove();
            return;
        }

        Vector3 tomPos = tom.GetPosition();
        Vector3 pos = m_iceKing.GetPosition();
        // Both y values are forced to 5; tomPos y is changed but not read after this line.
        pos.y = tomPos.y = 5f;
        pos.z += 50;

        // The band runs from runner z minus the chase start position to runner z minus the chase
        // end position. Example: runner z 100, start 40, end 20 keeps the boss between z 60 and
        // 80.
        float gap = tomPos.z - (float)m_iceKing.GetChaseEndPosition();
        float remainGap = tomPos.z - (float)m_iceKing.GetChaseStartPosition();

        float speed = 0;

        // Move receives 0 unless the boost percentage is positive and no volley is in progress;
        // then it receives the owner's speed plus that percentage of it.
        if (m_iceKing.GetIncreaseATKSpeed() > 0 && !bAttacking)
        {
            speed = GetOwner().GetSpeed() + TangentFramework.Utils.RoundValue(GetOwner().GetSpeed() * (m_iceKing.GetIncreaseATKSpeed() * 0.01f), 2);
        }

        GetOwner().Move(pos, speed);

        // Clamping happens after Move, so the snapped position replaces whatever the move produced
        // this frame.
        if (m_iceKing.GetPosition().z < remainGap)
        {
            // 마지막 위치보다  멀어지면 위치값만 바꿔줌 
            pos.z = remainGap;
            GetOwner().SetPosition(pos);
        }
        // 마지막 위치보다 가까워지면 위치값만 바꿔줌
        else if (m_iceKing.GetPosition().z > gap)
        {
            pos.z = gap;
            GetOwner().SetPosition(pos);
        }

        icekingtime += Time.deltaTime;


        float chaseBossTime = 0;
        // With no active tutorial, the boss's own chase time is used; otherwise the configured
        // tutorial escape duration is used.
        if (RennoTro.MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null)
        {
            chaseBossTime = m_iceKing.GetChaseTime();
        }
        else
        {
            chaseBossTime = RennoTro.MonoSingleton<ConfigTableMgr>.instance.GetConfigData("TutorialEscapeModeSeconds");
        }

        // Past half the chase time, the second-half pattern pool is enabled for the rest of the
        // fight.
        if (icekingtime > chaseBossTime * 0.5f)
        {
            patternchange = true;
        }
    }

    /// <summary>
    /// Plays the effect at each collected hand transform, and does nothing until m_iceKing has been
    /// assigned in OnInit.
    /// </summary>
    private void ActiveEffect(string effectname)
    {
        if (m_iceKing != null)
        {
            for (int i = 0; i < handtrs.Length; i++)
            {
                m_iceKing.ActiveEffect(handtrs[i], effectname, 1);
            }
        }
    }

}


/// <summary>
/// Base for owner self-destruction: when a subclass trigger fires, HP is set to zero before the
/// owner deletes itself.
/// </summary>
internal abstract class DestroyCheck : Tangent.Game.IGOAction
{
    protected DestroyCheck() { }
    protected override void OnExecution()
    {
        GetOwner().SetHP(0);

        GetOwner().DeleteMe();
    }
}

// 파괴 조건 2 : 터널을 벗어나게 되면   OutOfRegionCheck
internal class OutOfRegionCheck : DestroyCheck
{
    /// <summary>
    /// The distance is stored as the action's main value and read back in the trigger check.
    /// </summary>
    public OutOfRegionCheck(float dist)
    {
        SetMainValue(dist);
    }
    protected override bool CheckExecutionTrigger()
    {

        TomInGameManager gm = (TomInGameManager)InGameManager.Instance;
        Vector3 center = gm.GetPlatformCenter();

        // Fires once the owner falls more than dist behind the platform centre in z; for example,
        // centre z 100 and dist 30 trigger below z 70.
        if (GetOwner().GetPosition().z < (center.z - GetMainValue()))
        {
            return true;
        }

        return false;
    }
}

// 파괴조건 3 : 숫자가 0보다 작으면 파괴됨.
internal class GroundCheck : DestroyCheck
{
    public GroundCheck() { }


    /// <summary>
    /// Fires as soon as the owner's height drops below zero.
    /// </summary>
    protected override bool CheckExecutionTrigger()
    {
        if (GetOwner().GetPosition().y < 0)
        {
            return true;
        }
        return false;
    }

}

[System.Serializable]
internal class ShooterAI : AttackAI
{


    protected override void OnInit()
    {
        m_doubleShot = false;
        m_wideShot = false;
        m_executionIndex = 0;
    }
    int m_executionIndex = 0;
    bool m_doubleShot = false;
    bool m_wideShot = false;


    /// <summary>
    /// The base call still runs, so its target search happens before the count of target enemies is
    /// checked.
    /// </summary>
    protected override bool FindAndCheckAttackTarget()
    {
        base.FindAndCheckAttackTarget();
        return GetTargetEnemies().Count > 0;
    }

    /// <summary>
    /// Picks the closest enemy that is ahead in z and within 0.5 in x of the owner. It returns null
    /// if none qualifies.
    /// </summary>
    protected override Tangent.Game.InGameObject FindTarget()
    {
        List<Tangent.Game.InGameObject> enemies = GetTargetEnemies();
        Tangent.Game.InGameObject nearest = null;
        float sqrDist = 0f;

        Vector3 my_pos = GetOwner().GetPosition();

        for (int i = 0; i < enemies.Count; i++)
        {
            Tangent.Game.InGameObject enemy = enemies[i];
            Vector3 enemy_pos = enemy.GetPosition();

            float disDiff = enemy_pos.z - my_pos.z;
            bool sameLine = Mathf.Abs(my_pos.x - enemy_pos.x) < 0.5f;

            if (disDiff > 0 && sameLine)
            {
                // The Vector3 difference converts to Vector2, so only its x and y components enter
                // this distance.
                float sqr = Vector2.SqrMagnitude(my_pos - enemy_pos);

                if (sqr < sqrDist || nearest == null)
                {
                    nearest = enemy;
                    sqrDist = sqr;
                }
            }
        }

        return nearest;
    }

    /// <summary>
    /// Invoked from the attack animation. It fires 1, 2, 3 or 4 projectiles toward the shared
    /// target, depending on the double and wide flags.
    /// </summary>
    private void AnimCallback(int index)
    {
        m_executionIndex += 1;

        Tangent.Game.InGameObject owner = GetOwner();
        int ball_num = 1;

        for (int i = 0, iend = ball_num; i < iend; ++i)
        {
            // Single shot gives 1, double gives 2, wide alone gives 3, and both flags together
            // give 4.
            int num = 1;
            if (m_doubleShot)
            {
                num = 2;
            }
            if (m_wideShot)
            {
                num += 2;
            }

            // The launch point is jittered randomly inside a sphere of radius 0.3 around the
            // attack position.
            Vector3 center_pos = owner.GetAttackPosition() + UnityEngine.Random.insideUnitSphere * 0.3f;
            InGameObject target = GetSharedTarget();
            Vector3 upDir = Vector3.up;
            Vector3 rightDir = Vector3.right;

            // With no living target, the aim falls back to one unit straight ahead of the launch
            // point.
            Vector3 targetPos = target != null && !target.IsDead()
                ? target.GetCenterPosition()
                : center_pos + Vector3.forward;
            Vector3 topDisplacement = (targetPos - center_pos);
            float TopDirLength = topDisplacement.magnitude;
            Vector3 topDirection = Vector3.Cross(upDir, topDisplacement).normalized;

            for (int j = 0; j < num; j++)
            {

                Vector3 rotateToVector = topDisplacement;
                if (m_wideShot)
                {
                    // Spreads the shots evenly over about 10 degrees around the up axis: 3 shots
                    // give -5, 0 and 5; 4 shots give -5, -1.67, 1.67 and 5.
                    float rotateAngle = (j - (num - 1) * 0.5f) * (10f / (num - 1));
                    rotateToVector = Quaternion.AngleAxis(rotateAngle, upDir) * topDisplacement;
                }

                Vector3 bulletStartPosition = center_pos;
                if (m_doubleShot)
                {
                    // Offsets each start point sideways by 0.1 per step, ending at the centre; 2
                    // shots sit at -0.1 and 0 along topDirection.
                    bulletStartPosition = center_pos + (topDirection * (j - (num - 1)) * 0.1f);
                }

                TomRunnerController tom = owner as TomRunnerController;

                Tangent.Game.InGameObject bullet = null;
                // Each listed character fires along the normalised aim scaled to 50. Jake's
                // projectile also penetrates, and PB launches by vector instead of toward a point.
                if (tom)
                {
                    if (tom.m_character == TomRunnerController.Character.Finn)
                    {
                        bullet = Launch(tom.GetMissile(), bulletStartPosition,
                        bulletStartPosition + (rotateToVector / TopDirLength) * 50f, 100f);
                    }
                    else if (tom.m_character == TomRunnerController.Character.Jake)
                    {
                        bullet = Launch(tom.GetMissile(), bulletStartPosition,
                        bulletStartPosition + (rotateToVector / TopDirLength) * 50f, 100f);
                        (bullet as ATBullet).SetPenetration(true);

                    }

                    else if (tom.m_character == TomRunnerController.Character.PB)
                    {
                        bullet = LaunchWithVector(tom.GetMissile(), bulletStartPosition, (rotateToVector / TopDirLength) * 50f);
                    }
                    else if (tom.m_character == TomRunnerController.Character.Marceline)
                    {
                        bullet = Launch(tom.GetMissile(), bulletStartPosition,
                        bulletStartPosition + (rotateToVector / TopDirLength) * 50f, 100f);
                    }


                }
                else
                {
                    bullet = Launch(GetOwner().GetMissile(), bulletStartPosition,
                    bulletStartPosition + (rotateToVector / TopDirLength) * 50f, 100f);
                }

                bullet.Delete(1f);
            }
        }
    }

    /// <summary>
    /// The callback is registered before the attack starts, so AnimCallback is ready when the
    /// animation calls it.
    /// </summary>
    protected override void OnAttackable()
    {
        GetOwner().AttackWithAnimationCallback(this, AnimCallback);
        GetOwner().Attack(null, this);
    }

    protected override void OnNotAttackable()
    {

        Tangent.Game.InGameObject owner = GetOwner();

        Tangent.Game.InGameObject enemy = GetSharedTarget();

        if (enemy)
        {
            float attackRange = GetRange();

            float enemyPosition = enemy.GetPosition().z;
            float ownerPosition = owner.GetPosition().z;

            float difference = enemyPosition - ownerPosition;
        }
    }

    public void SetDoubleShot(bool on)
    {
        m_doubleShot = on;
    }

    public void SetWideShot(bool on)
    {
        m_wideShot = on;
    }
}

/// <summary>
/// Shrinks the owner from full scale to zero across the action's execution time.
/// </summary>
public class Shrinker : Tangent.Game.IGOAction
{
    protected override void OnExecution()
    {
    }
    protected override void OnInit()
    {
        GetOwner().transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Scale follows normalised execution time linearly; at 0.5 the owner is half size.
    /// </summary>
    protected override void OnUpdate()
    {
        GetOwner().transform.localScale =
            Vector3.Lerp(Vector3.one, Vector3.zero, GetNormalizedExecutionTime());
    }
}

/// <summary>
/// Timer-only action. Its trigger never fires by itself, so execution starts only through Execute,
/// which runs at init when executeOnInit is true.
/// </summary>
[System.Serializable]
public class TimerAction : Tangent.Game.Action
{
    protected bool m_executeOnInit;

    public TimerAction(float t, Tangent.Game.Action.Callback cb,
    bool executeOnInit = true)
    {
        m_executeOnInit = executeOnInit;
        SetExecutionCompletionCallback(cb);
        SetExecutionTime(t);
    }

    protected TimerAction() { }
    protected override void OnInit()
    {
        if (m_executeOnInit == true)
            Execute();
    }
    /// <summary>
    /// Always false, so the action never starts from the trigger check.
    /// </summary>
    protected override bool CheckExecutionTrigger()
    {
        return false;
    }
    protected override void OnExecution()
    {
    }
}

/// <summary>
/// Timer that destroys itself when execution completes after t seconds; it sets no completion
/// callback.
/// </summary>
public class AutoDestructor : TimerAction
{
    public AutoDestructor(float t, bool executeOnInit = true)
    {
        m_executeOnInit = executeOnInit;
        // Uses the protected base constructor, so only the fields set here are configured.
        SetAutoDestructionOnExecutionComplete();
        SetExecutionTime(t);
    }

}

/// <summary>
/// Starts executing at once and stays active until the game manager's estimated arrival time from
/// the player drops below the threshold.
/// </summary>
public class TriggeredAction : Tangent.Game.IGOAction
{
    public TriggeredAction(float t)
    {
        SetMainValue(t);
    }

    protected override void OnInit()
    {
        Execute();
    }
    protected override void OnExecution()
    {
    }
    protected override void OnUpdate()
    {
        TomInGameManager gm = (TomInGameManager)InGameManager.Instance;
        if (gm)
        {
            Vector3 pos = GetOwner().GetPosition();
            float estimatedtime = gm.GetEstimatedArrivalTimeFromPlayer(pos);
            // Once the estimate falls below the threshold, execution completes and the action is
            // disabled, so this check stops running.
            if (estimatedtime < GetMainValue())
            {
                CompleteExecution(false);

                Disable();
            }

        }
    }
}

/// <summary>
/// Plays the named animation on every Animator under the owner once the estimated arrival time from
/// the player falls below the threshold.
/// </summary>
public class TriggeredAnimation : Tangent.Game.IGOAction
{
    private Animator[] m_animators;
    private string m_animName;
    public TriggeredAnimation(float t, string anim)
    {
        SetMainValue(t);
        m_animName = anim;
    }
    protected override void OnInit()
    {
        // The Animators are collected once at init, so ones added later are not played.
        m_animators = GetOwner().GetComponentsInChildren<Animator>();
        Execute();
    }
    protected override void OnExecution()
    {
    }
    protected override void OnUpdate()
    {
        TomInGameManager gm = (TomInGameManager)InGameManager.Instance;
        if (gm)
        {
            Vector3 pos = GetOwner().GetPosition();
            float estimatedtime = gm.GetEstimatedArrivalTimeFromPlayer(pos);
            if (estimatedtime < GetMainValue())
            {
                TomRunnerController tom = gm.GetMainCharacter();
                for (int i = 0; i < m_animators.Length; i++)
                {
                    // Playback speed is 0.7 times the runner's speed ratio, clamped to the range 1
                    // to 2: a ratio of 2 gives 1.4, a ratio of 1 gives 1, and a ratio of 4 gives
                    // 2.
                    m_animators[i].speed = Mathf.Clamp(tom.speedRatio * 0.7f,1,2);
                    m_animators[i].Play(m_animName, -1, 0);
                }
                Disable();
            }
        }
    }
}
