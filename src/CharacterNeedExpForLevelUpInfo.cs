using RennoTro;

// <summary>
// レベルアップに必要な経験値を定義しているデーブル
// </summary>
public class CharacterNeedExpForLevelUpInfo {

	// <summary>
	// レベル
	// </summary>
	public int Level;

	// <summary>
	// 経験値 ( そのレベルに上がるのに必要な経験値 )
	// </summary>
	public int Exp;
    
    /// <summary>
    /// Lets records be filled field by field, as the synthetic level-1 entry is.
    /// </summary>
    public CharacterNeedExpForLevelUpInfo()
    {

    }

    public CharacterNeedExpForLevelUpInfo(int level, int exp)
    {
        this.Level = level;
        this.Exp = exp;
    }
}
