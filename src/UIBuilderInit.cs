/*
 * Bootstrap UI builder: firstInit registers it as a listener, initializes native helpers,
 * registers the two sub-UI popup canvases with BuildUI and moves to the StageCI stage.
 */
using RennoTro;
using TangentFramework;
using Tangent.Game;

public class UIBuilderInit : UIBuilder, IListener
{
	public UIBuilderInit()
	{
	}

	bool IListener.HandleEvent(string eventName, object data)
	{
		return true;
	}

	public override void firstInit()
	{
		Log log = MonoSingleton<Log>.instance;
        
		MonoSingleton<ListenerManager>.instance.AddListener(this, 0);
        
        NativeHelperContainer.Init();
		// Both canvases must exist in the scene under these exact names when firstInit runs, or
		// GameObject.Find returns null and GetComponent throws.
		BuildUI.Instance.AddCanvasElementTodicCanvas("d10_SubUIPopupCanvas", UnityEngine.GameObject.Find("d10_SubUIPopupCanvas").GetComponent<UnityEngine.Canvas>());
		BuildUI.Instance.AddCanvasElementTodicCanvas("d11_SubUIPopupCanvas", UnityEngine.GameObject.Find("d11_SubUIPopupCanvas").GetComponent<UnityEngine.Canvas>());
		
		// 다음 Stage 는 Intro(인트로)를 시작한다.
		MonoSingleton<StageMgr>.instance.SetCurStage("StageCI");
	}

	public override void againInit()
	{

	}
}
