/*
 * Runs a timed start cut scene as an Action. StartCutScene arms a short ready delay, and OnUpdate
 * counts playtime down each frame, calling ChangeCutScene to enter the next phase when the timer
 * runs out. Phase entry methods spawn, animate or remove a shared cut-scene item and the mobs in
 * cutSceneItemList, and they move the camera. During phases five and six the sky latitude steps
 * from day toward night. When phase six ends, night lighting is set, OnPauseAbility(false, false)
 * is called on the main object, a "StartToRun" event is sent and the action disables itself.
 */
using RennoTro;
using Tangent.Game;
using System.Collections.Generic;
using UnityEngine;

public class ATInGameCutScene : Action
{
    public enum Phase
    {
        ReadyPhase = 0,
        StartPhase1,
        StartPhase2,
        StartPhase3,
        StartPhase4,
        StartPhase5,
        StartPhase6,
        EndPhase,
        PortalPhase,
        End
    }

    private float playtime;
    /// <summary>
    /// Seconds each phase lasts, indexed by the Phase value; the nine slots cover ReadyPhase
    /// through PortalPhase, so End has no entry.
    /// </summary>
    double[] phaseTime = new double[9];
	/// <summary>
	/// Starting at End keeps OnUpdate idle until StartCutScene picks a real phase.
	/// </summary>
	Phase curPhase = Phase.End;
    bool readyPhase;
    /// <summary>
    /// Sky latitude sent to TOD_Sky; StartCutScene sets it to 260, and SetEnvironment moves it
    /// toward 310 and snaps it to 0 once it passes 300.
    /// </summary>
    float latitudeValue = 260;

    /// <summary>
    /// Once set, the box effect in phase three is not attached again for the life of this action.
    /// </summary>
    bool playStartPhase1;
    /// <summary>
    /// Extra seconds that ChangeCutScene adds to a phase timer; it is nonzero only when the scene
    /// starts at StartPhase3, and StartCutScenePhase3 clears it.
    /// </summary>
    float gap;
    /// <summary>
    /// Spawn point of the cut-scene items: (0, 0.5, 20).
    /// </summary>
    Vector3 cutSceneStartPos = Vector3.forward * 20 + Vector3.up * 0.5f;
                
    InGameObject cutSceneItem;
    /// <summary>
    /// Mobs created in phase one; phase three blows them away and phase four clears the list.
    /// </summary>
    List<InGameObject> cutSceneItemList = new List<InGameObject>();

    protected override void OnInit()
    {
        // 시작 연출
        phaseTime[(int)Phase.ReadyPhase] = 0.2f;
        // Starting from StartPhase1, the timers add up to about 0.2 + 1.2 + 1.2 + 0.7 + 1.2 + 0.15
        // + 0.2 = 4.85 seconds before StartToRun is sent.
        phaseTime[(int)Phase.StartPhase1] = 1.2f;
        phaseTime[(int)Phase.StartPhase2] = 1.2f;
        phaseTime[(int)Phase.StartPhase3] = 0.7f;
        phaseTime[(int)Phase.StartPhase4] = 1.2f;
        phaseTime[(int)Phase.StartPhase5] = 0.15f;
        phaseTime[(int)Phase.StartPhase6] = 0.2f;

        //엔딩 연출 - 시간 구간 낮 -> 밤 전이 0.8초
        phaseTime[(int)Phase.EndPhase] = 0.8f;
        phaseTime[(int)Phase.PortalPhase] = 0.8f;
        
        playtime = 0;
        // curPhase is still End here, so OnUpdate does nothing until StartCutScene is called.
        Execute();
    }    

    public void StartCutScene(Phase phase = Phase.StartPhase1)
    {
        Enable();

        // The requested phase's entry method is not called yet; OnUpdate passes this phase to
        // ChangeCutScene once the ready delay runs out.
        curPhase = phase;
        if (phase == Phase.StartPhase3)
        {
            // Starting at phase three lengthens that phase: its timer becomes 0.7 + 0.2 = 0.9 s
            // and its camera move 0.5 + 0.2 = 0.7 s.
            gap = 0.2f;
        }
        else
        {
            gap = 0;
        }

        readyPhase = true;
        playtime = (float)phaseTime[(int)Phase.ReadyPhase];
        

        TomInGameCamera.Instance.SetView(TomInGameCamera.VIEW.STARTRUNNINGCUTSCENE, 0.1f);
        //TOD 시스템 사용자가 만든 스크립트로 밤과 낮 전환
        latitudeValue = 260;
        TOD_Sky.Instance.SetLatitude(latitudeValue);
        InGameLightManager.Instance.SetLightType(LightType.Point);
        InGameLightManager.Instance.SetLight(Vector3.up * 5 + Vector3.forward * 19, 30, 1.3f);
    }

    void ChangeCutScene(Phase phase)
    {

        curPhase = phase;

        // The timer is set before the entry method runs, so StartCutScenePhase3 can clear gap
        // without shortening its own phase. StartPhase6 has no case below, so entering it only
        // sets its 0.2 s timer.
        playtime = (float)phaseTime[(int)phase] + gap;

        switch (curPhase)
        {
            case Phase.StartPhase1:
                StartCutScenePhase1();
                break;

            case Phase.StartPhase2:
                StartCutScenePhase2();
                break;

            case Phase.StartPhase3:
                StartCutScenePhase3();
                break;

            case Phase.StartPhase4:
                StartCutScenePhase4();
                break;

            case Phase.StartPhase5:
                StartCutScenePhase5();
                break;

            case Phase.EndPhase:
                EndCutScenePhase();
                break;

            case Phase.PortalPhase:
                PortalCutScenePhase();
                break;


            default:
                break;
        }

    }


    protected override void OnUpdate()
    {
        if (curPhase == Phase.End)
            return;


        if (readyPhase)
        {
            // Ready delay over: enter the phase that StartCutScene stored.
            if (playtime <= 0)
            {
                readyPhase = false;

                ChangeCutScene(curPhase);
            }

        }
        else
        {
            switch (curPhase)
            {
                case Phase.StartPhase1:
                case Phase.StartPhase2:
                case Phase.StartPhase3:
                case Phase.StartPhase4:
                    // Phases one to four only wait for their timer and then step to the next enum
                    // value, so the order of Phase defines the sequence.
                    if (playtime <= 0)
                    {
                        ChangeCutScene(curPhase + 1);
                    }

                    break;
                case Phase.StartPhase5:
                    // For the 0.15 s of phase five the sky steps each frame; afterwards the camera
                    // follows the main object again before phase six.
                    if (playtime > 0)
                    {
                        SetEnvironment();
                    }
                    else
                    {    
                        TomInGameCamera.Instance.SetTarget(null);
                        TomInGameCamera.Instance.SetTarget(((ATBattleManager)BattleManager.Instance).GetMain());
                        TomInGameCamera.Instance.RestoreCameraTransformOverride(1);
                        ChangeCutScene(curPhase + 1);
                    }
                    break;
                case Phase.StartPhase6:
                    if (playtime > 0)
                    {
                        SetEnvironment();
                    }
                    else
                    {
                        // t is fixed to Point, so the night light uses
                        // GetNormalNightLightIntensity.
                        LightType t = LightType.Point;
                        if (t == LightType.Point)
                        {
                            InGameLightManager.Instance.SetLight(Vector3.up * 5, 100, InGameLightManager.Instance.GetNormalNightLightIntensity());
                        }
                        else
                        { 
                            InGameLightManager.Instance.SetLight(Vector3.up * 5, 100, 0.5f);
                        }
                        InGameLightManager.Instance.SetLightType(t);

                        ((ATBattleManager)BattleManager.Instance).GetMain().OnPauseAbility(false, false);
                        ((ATBattleManager)BattleManager.Instance).ShowChangeDayAndNightText();
                        MonoSingleton<ListenerManager>.instance.SendDirectEvent("StartToRun" );

                        // curPhase is left at StartPhase6 here; only StartCutScene sets it again.
                        Disable();
                    }
                    break;
                case Phase.EndPhase:
                    break;
                case Phase.PortalPhase:
                    break;
            }
        }

        // The countdown runs after the phase checks, so a phase entered this frame already loses
        // this frame's deltaTime, and the timer can end slightly below zero.
        if (playtime > 0)
        {
            playtime -= Time.deltaTime;
        }
    }

    void SetEnvironment()
    {
        //시간 설정
        if (latitudeValue != 0)
        {
            // Each call covers 20% of the remaining distance to 310, with phase six's 0.2 as the
            // lerp factor, so progress depends on frame count rather than time: 260, 270, 278,
            // 284.4, 289.5, 293.6, 296.9, 299.5, 301.6, passing 300 on the eighth call.
            latitudeValue = Mathf.Lerp(latitudeValue, 310, (float)phaseTime[(int)Phase.StartPhase6]);

            // Past 300 the latitude jumps to 0, and the outer check then blocks further steps
            // until StartCutScene sets it back to 260.
            if (latitudeValue >= 300)
            {
                latitudeValue = 0;
                TOD_Sky.Instance.SetLatitude(latitudeValue);
            }
            else
            {

                TOD_Sky.Instance.SetLatitude(latitudeValue);
            }
            
        }
    }

    protected override void OnExecution()
    {

    }


    #region CutScene Start
	/// <summary>
	/// 알약 아이템 등장
	/// </summary>
    void StartCutScenePhase1()
    {
        // The mobs below are placed around this item's position.
        cutSceneItem = ((TomInGameManager)InGameManager.Instance).AddItem(cutSceneStartPos, 200030);

        for (int i = 0; i < 5; i++)
        {
			InGameObject mob = ((ATBattleManager)BattleManager.Instance).CreateAlly("Zombiecandy_CutScene", 1);

            // In widthPerLine units, i = 0..4 give x offsets 0, -1, -1, 1, 1 and z offsets 2, 1,
            // -1, -1, 1. One mob sits two lanes beyond the item along z, and the other four sit on
            // its diagonal corners.
            float xPosValue = (i > 0 ? 1 : 0) * (i - 2 <= 0 ? -1 : 1) * DynamicPlatform.widthPerLine;
            float zPosValue = 1 * (i == 0 ? 2 : (i % 3 == 1 ? 1 : -1)) * DynamicPlatform.widthPerLine;
            Vector3 pos = new Vector3(xPosValue + cutSceneItem.GetPosition().x, -0.3f, zPosValue + cutSceneItem.GetPosition().z);
            
            mob.SetPosition(pos);

            // Flattened so each mob heads at the item horizontally even though it stands at y
            // -0.3.
            Vector3 dir = cutSceneItem.GetPosition() - mob.GetPosition();
            dir.y = 0;

            mob.PlayAnimation("Move");
			mob.Move(cutSceneItem, dir, 2, 2);
            cutSceneItemList.Add(mob);
        }

        TomInGameCamera.Instance.SetCustomView(new Vector3(-0.12f, 4, 5), new Vector3(10, 1.3f, 0) , 2.2f);
    }


	/// <summary>
	/// 알약 아이템 먹이 부셔짐
	/// </summary>
    void StartCutScenePhase2()
    {
        for (int i = 0; i < cutSceneItemList.Count; i++)
        {
            // Odd indices use clip 4 and the others use i + 1, so the five mobs play
            // CutSceneAttack1, 4, 3, 4 and 5.
            int attackCount = ((i + 1) % 2 == 0 ? 4 : i + 1);

            string clipName = string.Format("CutSceneAttack{0}", attackCount);

            cutSceneItemList[i].StopMove();
            cutSceneItemList[i].PlayAnimation(clipName);
        }
        cutSceneItem.PlayAnimation("Vibrate");

        ((TomInGameManager)InGameManager.Instance).ShakeCamera(1.3f , Vector3.one * 0.1f);
    }


	/// <summary>
	/// 알약 아이템 먹이 교체됨
	/// </summary>
    void StartCutScenePhase3()
    {
        // Null when the scene starts directly at phase three; otherwise the phase-one item is
        // removed before its replacement appears at the same spot.
        if (cutSceneItem != null)
        {
            cutSceneItem.DeleteMe();
            cutSceneItem = null;
        }


        // DynamicPlatform.AddItem returns a Transform, so the InGameObject is looked up on it.
        Transform itemTr = DynamicPlatform.Instance.AddItem(cutSceneStartPos, 500054, null);
		cutSceneItem = itemTr.GetComponent<InGameObject>();

        if (!playStartPhase1)
        {
            TomInGameItem tItem = cutSceneItem as TomInGameItem;

			if (tItem != null)
            {
                tItem.SetEffect("FX_Obj_CutSceneBox" , 1);
            }

            playStartPhase1 = true;
        }
        
        // Each mob is knocked backward with a small lift. ATInGameObject.Blow pushes every nonzero
        // component 30 further from zero, so the 0.25 lift becomes 30.25. When the scene starts at
        // phase three the list is empty.
        for (int i = 0; i < cutSceneItemList.Count; i++)
        {
            ATMob mob = cutSceneItemList[i] as ATMob;
            Vector3 blowDir = -mob.GetDirection();
            blowDir.y = 0.25f;
            mob.Blow(blowDir, 30);

            mob.Delete(3);
        }

        TomInGameCamera.Instance.SetCustomView(new Vector3(-0.12f, 1.7f, 10), new Vector3(-5, 1.3f, 0) , 0.5f + gap);
        // Cleared after the camera has used it, so later phases get no extra time.
        gap = 0;
    }


	/// <summary>
	/// 마법 알약 아이템 대체됨
	/// </summary>
    void StartCutScenePhase4()
    {
        // Only the references are dropped; phase three already scheduled the mobs for deletion.
        cutSceneItemList.Clear();
        
        TomInGameItem tItem = cutSceneItem as TomInGameItem;

		if (tItem != null)
        {
               tItem.SetEffect("FX_Obj_CutSceneMagicStone", 1.4f);
        }
    }

	/// <summary>
	/// 점점 딜레이됨
	/// </summary>
    void StartCutScenePhase5()
    {


        if (cutSceneItem != null)
        {
            cutSceneItem.DeleteMe();
            cutSceneItem = null;
        }
        

        TomInGameCamera.Instance.SetCustomView(new Vector3(-0.12f, 2, -1), new Vector3(-15, 1.3f, 0), 0.25f);

        int maxCount = 4;
        // With maxCount 4, centerValue = RoundToInt(2) = 2, which is even.
        int centerValue = RoundToInt(maxCount / 2);
        bool isEven = IsEvenNumber(centerValue);

        // 포탈 연출 객체 생성.
        for (int i = 1; i < maxCount + 1; i++)
        {
            var angleRange = 15f;
            // In the even case the angle is 15i - 37.5, which gives -22.5, -7.5, 7.5 and 22.5
            // degrees for i = 1..4, a fan symmetric about zero.
            var dgree = angleRange * i - (isEven? (angleRange * centerValue) + (angleRange / 2) : centerValue);

            InGameObject obj = ((TomInGameManager)InGameManager.Instance).AddItem(cutSceneStartPos, 500056);
            TomInGameItem item = obj.GetComponent<TomInGameItem>();
            Vector3 v = Vector3.zero;

			float radian = dgree * Mathf.PI / 180;
			// The angle in radians (about ±0.39 and ±0.13) is used directly as the x offset of the
			// blow target, which also sits 0.5 lower and 0.5 back.
			v = new Vector3(radian, -0.5f, -0.5f);

            DynamicPlatform.Instance.BlowupTarget(item, item.transform.position + v, 4000, 0.05f);

            // The integer Random.Range yields 1..359. The axis always points along (1, 1, 1)
            // because its components are equal, so only the angle varies.
            Quaternion q = Quaternion.AngleAxis(Random.Range(1, 360), Vector3.one * Random.Range(1, 360));
            item.transform.rotation = q;
            item.Delete(3);
        }
    }

    /// <summary>
    /// Rounds an odd count up to the next even number: 3 gives 4, and 2 stays 2.
    /// </summary>
    int RoundToInt(int count)
	{

        bool isEven = IsEvenNumber(count);
        return isEven ? count : count + 1;
    }

    bool IsEvenNumber(int num)
    {
        // With %, a negative odd number leaves -1, so it also counts as odd.
        float value = num % 2;
        bool even = value == 0 ? true : false;
        return even;
    }



    #endregion CutScene Start


    void EndCutScenePhase()
    {

    }

    void PortalCutScenePhase()
    {

    }

}
