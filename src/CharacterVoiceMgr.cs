// CharacterVoiceMgr: listens for "CharacterVoice_<type>" events and plays that line in the voice of the chosen character.
using RennoTro;

public class CharacterVoiceMgr : IListener
{
    public enum CharacterVoiceType
    {
        Start,
        Die,
        ChangeChar,
        ChoiceChar,
        GainItem,
    }

    static int s_voiceCharacterIndex;

    public static void SetVoiceCharacterIndex(int id)
    {
        s_voiceCharacterIndex = id;
    }

    public void Init()
    {
        MonoSingleton<ListenerManager>.instance.AddListener(this);
    }

    /// <summary>
    /// Every event named CharacterVoice_&lt;type&gt; is claimed, and any other returns false. For
    /// example, "CharacterVoice_Die" with voice character 3 plays narration sound "Die_3".
    /// </summary>
    bool IListener.HandleEvent(string eventName, object data)
    {
        const string prefix = "CharacterVoice_";
        if (eventName == null || !eventName.StartsWith(prefix))
            return false;
        // An index set through SetVoiceCharacterIndex wins; 0 counts as unset and falls back to
        // the chosen character.
        int id = s_voiceCharacterIndex != 0 ? s_voiceCharacterIndex : Active_CharacterController.GetCharacterIndex();
        SoundMgr.PlaySound2D(ESOUND_TYPE.Narration, string.Format("{0}_{1}", eventName.Substring(prefix.Length), id));
        return true;
    }
}
