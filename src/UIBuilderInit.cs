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

	/// <summary>
	/// Registers for events and sets up the native helpers before moving on to the first stage.
	/// </summary>
	public override void firstInit()
	{
		Log log = MonoSingleton<Log>.instance;
        
		MonoSingleton<ListenerManager>.instance.AddListener(this, 0);
        
        NativeHelperContainer.Init();
		
		// 다음 Stage 는 Intro(인트로)를 시작한다.
		MonoSingleton<StageMgr>.instance.SetCurStage("StageCI");
	}

	public override void againInit()
	{

	}
}
